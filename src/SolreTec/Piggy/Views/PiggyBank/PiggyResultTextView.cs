/*
 * Shows the piggy-break reward. Once the break starts, the text animation plays. After a delay,
 * particles fly toward the text while it counts "+reward" up from zero and scales along a curve.
 * An end scale curve and a particle burst follow, and the piggy is then marked Broken. The reward
 * value comes from "OnGameRewardChanged". Each state change is written to the model and announced
 * to every player FSM, and "OnResetPiggyState" sets Idle.
 */
using System.Collections.Generic;
using Coffee.UIExtensions;
using JetBrains.Annotations;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Utils;
using org.ElvoMex.Tools.Anims.AnimCore;
using SolreTec.Common.Tools.Particles;
using SolreTec.Common.Utils;
using ZalmeNo.Internal.Proto.Stellar;
using SolreTec.Piggy.Models;
using TMPro;
using UnityEngine;

namespace SolreTec.Piggy.Views.PiggyBank
{
    public class PiggyResultTextView : Binder
    {
        [SerializeField, UsedImplicitly] private TMP_Text _textView;
        [SerializeField, UsedImplicitly] private AxAnim _textAnim;
        [SerializeField] private Transform _textEndPos;

        [SerializeField, UsedImplicitly] private AnimationCurve _scaleAnimationCurve;
        
        [SerializeField, UsedImplicitly] private float _flyParticlesDelay = 1.7f;
        [SerializeField, UsedImplicitly] private float _flyParticlesTime = 0.4f;
        [SerializeField, UsedImplicitly] private int _flyParticlesCount = 5;
        [SerializeField, UsedImplicitly] private float _flyParticlesIntervals = 0.1f;
        /// <summary>
        /// The count-up starts this many seconds before the first particles arrive.
        /// </summary>
        private const float FLY_PARTICLES_TIME_SHIFT = 0.2f;

        [Space]
        [SerializeField] private ParticlesQueueFlyController[] _particles;

        [Space]
        [SerializeField] private AnimationCurve _scaleOnEndAnimationCurve;
        [SerializeField, UsedImplicitly] private float _scaleEndAnimationTime = 1f;
        [SerializeField] private UIParticle _scaleEndParticles;
        
        private long _currentGameReward;

        protected override void BindOnStart()
        {
            base.BindOnStart();

            AutoBind("OnShowPiggyBreak", OnShowPiggyBreak);
            AutoBind("OnResetPiggyState", OnResetPiggyState);
            this.AutoBind<long>("OnGameRewardChanged", OnGameRewardChanged);
            
            // Starts in Idle so the model has a state before any break.
            OnResetPiggyState();
        }

        private void OnShowPiggyBreak()
        {
            _textAnim.Play();

            _textView.text = GetTotalGotScoreText(0);
            // Hidden until the count-up scale curve raises it.
            _textView.transform.localScale = Vector3.zero;

            SetPiggyBankAnimationState(EPiggyBankAnimationState.InBreakProccess);
            
            // A repeated break restarts the sequence from the beginning.
            Path.StopPath();
            Path.Wait(_flyParticlesDelay)
                .Action(FlyParticles)
                .Wait(_flyParticlesTime - FLY_PARTICLES_TIME_SHIFT)
                .EasingLinear((_flyParticlesCount - 1) * _flyParticlesIntervals + FLY_PARTICLES_TIME_SHIFT, 0f, 1f, progress =>
                {
                    // The cast truncates, so the count reaches the full reward only at progress 1.
                    _textView.text = GetTotalGotScoreText((long)Mathf.Lerp(0f, _currentGameReward, progress));
                    var scaleValue = _scaleAnimationCurve.Evaluate(progress);
                    _textView.transform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
                })
                .EasingLinear(_scaleEndAnimationTime, 0f, 1f, progress =>
                {
                    var scaleValue = _scaleOnEndAnimationCurve.Evaluate(progress);
                    _textView.transform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
                })
                .Action(() =>
                {
                    _textView.transform.localScale = Vector3.zero;
                    _scaleEndParticles.Play();
                })
                .Stop(() =>
                {
                    SetPiggyBankAnimationState(EPiggyBankAnimationState.Broken);
                });
        }

        private string GetTotalGotScoreText(long scores)
        {
            // Zero or negative values show no text, so no "+0" appears.
            return scores <= 0 ? string.Empty : ("+" + GameUtils.FormatValue(scores));
        }

        private void OnResetPiggyState()
        {
            SetPiggyBankAnimationState(EPiggyBankAnimationState.Idle);

            _textAnim.Stop();            
        }

        private void FlyParticles()
        {
            // Falls back to this transform when the model has no particle container.
            var globalParent = Model.Get("ParticlesContainer", transform);
            foreach (var particle in _particles)
            {
                // Each controller flies _flyParticlesCount particles from its own position to
                // _textEndPos, spaced by _flyParticlesIntervals.
                particle.CollectAnimated(
                    particle.transform.position,
                    _textEndPos.position,
                    globalParent,
                    _flyParticlesTime,
                    _flyParticlesCount,
                    _flyParticlesIntervals);
            }
        }

        private void SetPiggyBankAnimationState(EPiggyBankAnimationState state)
        {
            Model.Set("PiggyBankAnimationState", state);
            
            // An empty list is the default. The null check also covers a stored null.
            Model.Get<List<FSM>>("playerfsms", new List<FSM>())
                ?.ForEach(fsm => fsm.Invoke("OnPiggyBankAnimationStateChanged"));
        }
        
        private void OnGameRewardChanged(long gameReward)
        {
            _currentGameReward = gameReward;
        }
    }
}
