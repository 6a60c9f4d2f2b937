/*
 * Animates a breakable piggy bank. Each hit from "PiggyHit" raises a 0–1 crack progress, which
 * drives three soft-mask layers, plays a random hit animation and spawns pooled puff particles.
 * While healing is enabled, every hit restarts a delayed timer that eases the cracks back to zero.
 * "OnShowPiggyBreak" runs a timed sequence that fills the cracks, fades in a light and swaps to
 * the broken image. "OnResetPiggyState" restores the intact piggy, first waiting for any break
 * sequence to finish. The heal, break and reset sequences all share one Path, and each calls
 * StopPath before starting, so a new one ends whatever was running.
 */
using SolreTec.ObjectPool;
using SolreTec.Piggy.Tools;
using SolreTec.Piggy.Tools.Anims;
using SolreTec.Common.Utils;
using System;
using System.Collections.Generic;
using Coffee.UISoftMask;
using Coffee.UISoftMaskInternal;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Utils;
using ZalmeNo.Internal.Proto.Stellar;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace SolreTec.Piggy.Views.PiggyBank
{
    public class PiggyBankView : Binder
    {
        /// <summary>
        /// Seconds without a hit before healing starts, because every hit restarts this wait.
        /// </summary>
        private const float CRACK_HEAL_DELAY = 3f;

        [SerializeField] private Image _mainPiggyImage;
        [SerializeField] private Image _brokenPiggyImage;
        [SerializeField] private ParticleSystem[] _piggyBlowParticles;
        
        public RectTransform ParticlesSpawnArea => _puffParticlesParent;

        [Space] 
        [SerializeField] private SoftMask _softMaskCracks;
        [SerializeField] private SoftMask _softMaskCracksLight;
        [SerializeField] private SoftMask _softMaskLightBeams;
        
        /// <summary>
        /// Writing this field directly, as the inspector does, skips UpdateCracksState. Only the
        /// CracksProgress setter refreshes the masks.
        /// </summary>
        [SerializeField, Range(0f, 1f)] private float _cracksProgress;
        public float CracksProgress
        {
            get => _cracksProgress;
            set
            {
                // Clamping here bounds every writer (hits, heal easing, break lerp) to 0–1, so
                // repeated hits stop adding once the cracks reach 1.
                _cracksProgress = Mathf.Clamp01(value);
                UpdateCracksState();
            }
        }
        
        /// <summary>
        /// Starting from zero with no healing, 50 hits reach full cracks.
        /// </summary>
        private const float HIT_DAMAGE = 0.02f;

        [Space]
        [SerializeField] private RectTransform _hitScaleContainer;
        [SerializeField] private AxUnityAnimator _piggyAnimator;

        [SerializeField] private Image _breakPiggyLight;
        /// <summary>
        /// After the blow-up, _isShowingBreak stays true for this many seconds, which holds back a
        /// pending reset.
        /// </summary>
        private const float SHOW_PIGGY_BLOWN_MIN_TIME = 3f;
        /// <summary>
        /// Mirrors the global "OnHealPiggyChanged" value. When it is false, hits never schedule
        /// healing.
        /// </summary>
        private bool _needHealPiggy;
        
        [Space]
        [SerializeField] private ParticleSystemPathAdapter _puffParticlePrefab;
        [SerializeField] private RectTransform _puffParticlesParent;

        [Space]
        [SerializeField] private PiggyHolesListView _crackHoles;

        private PEventGameState _status;
        /// <summary>
        /// Set from the start of ShowBreakPiggy until the blown state has been held. While it is
        /// set, ResetProgressOnStartRound defers itself.
        /// </summary>
        private bool _isShowingBreak;

        private GameObjectPool<ParticleSystemPathAdapter> _puffParticlesPool;
        /// <summary>
        /// These two lists track the puffs now playing and their stop paths, so a puff can be
        /// returned and its path stopped.
        /// </summary>
        private readonly List<ParticleSystemPathAdapter> _puffParticlesList = new List<ParticleSystemPathAdapter>();
        private readonly List<CPath> _puffPathList = new List<CPath>();
        /// <summary>
        /// Random offset of up to ±12 local units around a hole, so repeated puffs at one hole do
        /// not overlap exactly.
        /// </summary>
        private const float PUFF_HOLE_X_POS_MIN_DELTA = -12f;
        private const float PUFF_HOLE_X_POS_MAX_DELTA = +12f;
        private const float PUFF_HOLE_Y_POS_MIN_DELTA = -12f;
        private const float PUFF_HOLE_Y_POS_MAX_DELTA = +12f;

        private const string IDLE = "idle";
        private const string HIT_1 = "hit_1";
        private const string HIT_2 = "hit_2";
        private const string HIT_3 = "hit_3";
        private const string BLOW_UP = "blow_up";
        private const string HIDE = "hide";
        private const string FALL_NEW = "fall_new";

        /// <summary>
        /// The float is each clip's Duration. The BLOW_UP value, 1.117, also sets the length of the
        /// crack-fill easing in ShowBreakPiggy.
        /// </summary>
        private static readonly Dictionary<string, AnimationStateData> _animations = new Dictionary<string, AnimationStateData>
        {
            { IDLE, new AnimationStateData(IDLE, 0f) },
            { HIT_1, new AnimationStateData(HIT_1, 0.2f) },
            { HIT_2, new AnimationStateData(HIT_2, 0.2f) },
            { HIT_3, new AnimationStateData(HIT_3, 0.2f) },
            { BLOW_UP, new AnimationStateData(BLOW_UP, 1.117f) },
            { HIDE, new AnimationStateData(HIDE, 0.4f) },
            { FALL_NEW , new AnimationStateData(FALL_NEW, 0.4f) }
        };

        /// <summary>
        /// Set when a hit lands during a hit clip. At the end of that clip one more hit is played,
        /// so a burst of rapid hits collapses into a single extra hit.
        /// </summary>
        private bool _needAnotherHitEffect;
        private const float WAIT_BEFORE_BREAK_SHOW = .7f;
        private const int PUFFS_ON_BREAK_COUNT = 6;
        
        public PiggyBankView()
        {
            AddAwake(AwakeThis);
            AddOne(SetupGraphics, 0.1f);
            AddDestroy(DestroyThis);
        }

        private void AwakeThis()
        {
            _puffParticlesPool = new GameObjectPool<ParticleSystemPathAdapter>(_puffParticlePrefab,
                _puffParticlesParent);
            // Preloads exactly the six puffs that ShowBlowingUp bursts at once.
            _puffParticlesPool.PreloadAsync(PUFFS_ON_BREAK_COUNT, PUFFS_ON_BREAK_COUNT);
        }

        private void SetupGraphics()
        {
            _piggyAnimator.Play(_animations[IDLE]);
            _mainPiggyImage.gameObject.SetActive(true);
            _brokenPiggyImage.gameObject.SetActive(false);
            _breakPiggyLight.gameObject.SetActive(false);
        }

        protected override void BindOnStart()
        {
            base.BindOnStart();
            
            this.AutoBind<Vector3, bool>("PiggyHit", TakeHit);
            
            AutoBind("OnResetPiggyState", ResetProgressOnStartRound);
            AutoBind("OnShowPiggyBreak", ShowBreakPiggy);
            
            GlobalModel.EventManager.Bind<bool>("OnHealPiggyChanged", OnHealPiggyChanged);
            // Reads the current value, defaulting to true, so the state is right before the first
            // change event.
            OnHealPiggyChanged(GlobalModel.Get("OnHealPiggyChanged", true));
            
            this.AutoBind<PEventGameState>("OnPiggyModelGameStateChanged", OnPiggyModelGameStateChanged);
            // The default Unknown blocks hits until a Play state arrives.
            OnPiggyModelGameStateChanged(Model.Get("PiggyModelGameState", PEventGameState.Unknown));
        }

        private void OnHealPiggyChanged(bool needHealPiggy)
        {
            _needHealPiggy = needHealPiggy;
        }

        private void OnPiggyModelGameStateChanged(PEventGameState newStatus)
        {
            _status = newStatus;
        }

        private void ResetProgressOnStartRound()
        {
            // During a break, the reset is appended to the running Path instead. It then runs
            // after the break's final wait, clears the flag and calls itself again, which now
            // passes this check.
            if (_isShowingBreak)
            {
                Path
                    .Action(() => _isShowingBreak = false)
                    .Action(ResetProgressOnStartRound);
                return;
            }

            // Stops a heal sequence that could otherwise ease CracksProgress after the reset.
            Path.StopPath();
            
            CracksProgress = 0f;
            // An active main image means the piggy never broke, so values are restored without the
            // hide and fall animation.
            if (_mainPiggyImage.gameObject.activeSelf)
            {
                ResetPiggyValues();
                return;
            }

            _piggyAnimator.ResetThis();
            // Broken case: hide the old piggy, swap the images at that point in the animator path,
            // then fall in and settle to idle.
            _piggyAnimator
                .Play(_animations[HIDE])
                .InsertActionToPath(ResetPiggyValues)
                .PlaySequence(_animations[FALL_NEW], _animations[IDLE]);
        }

        private void ResetPiggyValues()
        {
            Path.StopPath();
            
            foreach (var effect in _piggyBlowParticles)
            {
                effect.gameObject.SetActive(false);
            }
            
            _mainPiggyImage.gameObject.SetActive(true);
            _brokenPiggyImage.gameObject.SetActive(false);
            _breakPiggyLight.gameObject.SetActive(false);
        }

        private void ShowHitScale()
        {
            // A hit clip already playing is not restarted. The hit is only remembered for a
            // follow-up.
            if (_piggyAnimator.IsPathPlaying)
            {
                var currentHash = _piggyAnimator.CurrentAnimationHash;
                if (currentHash == _animations[HIT_1].AnimationHash
                    || currentHash == _animations[HIT_2].AnimationHash
                    || currentHash == _animations[HIT_3].AnimationHash)
                {
                    _needAnotherHitEffect = true;
                    return;
                }
            }
            
            // The integer Range excludes the upper bound, giving 0, 1 or 2, one for each hit clip.
            var wichHit = UnityEngine.Random.Range(0, 3);
            AnimationStateData hit;
            switch (wichHit)
            {
                case 0: hit = _animations[HIT_1]; break;
                case 1: hit = _animations[HIT_2]; break;
                default: hit = _animations[HIT_3]; break;
            }

            _needAnotherHitEffect = false;
            _piggyAnimator
                .PlaySequence(hit, _animations[IDLE])
                .InsertActionToPath(() =>
                {
                    if (_needAnotherHitEffect)
                    {
                        ShowHitScale();
                    }
                });
        }

        /// <summary>
        /// Maps progress onto three staggered mask ranges: cracks over 0–0.6, crack light over
        /// 0.25–0.85 and light beams over 0.5–1. The factor 3.34 scales a 0.3 span to about 1. At
        /// progress 0.4: cracks min ≈ 0 and max ≈ 0.67, crack light min ≈ 0.5 and max 1, beams 1
        /// and 1.
        /// </summary>
        private void UpdateCracksState()
        {
            const float cracksDelta = 0.3f;
            const float startCrits = 0.25f;

            var minSoft1 = 1f - Mathf.Clamp(_cracksProgress, 0f, cracksDelta) * 3.34f;
            var maxSoft1 = 1f - Mathf.Clamp(_cracksProgress - cracksDelta, 0f, cracksDelta) * 3.34f;
            // Each mask is optional. An unassigned one is skipped.
            if (_softMaskCracks)
            {
                _softMaskCracks.softnessRange = new MinMax01(minSoft1, maxSoft1);
            }
            
            var minSoft2 = 1f - Mathf.Clamp(_cracksProgress - startCrits, 0f, cracksDelta) * 3.34f;
            var maxSoft2 = 1f - Mathf.Clamp(_cracksProgress - startCrits - cracksDelta, 0f, cracksDelta) * 3.34f;
            if (_softMaskCracksLight)
            {
                _softMaskCracksLight.softnessRange = new MinMax01(minSoft2, maxSoft2);
            }

            var minSoft3 = 1f - Mathf.Clamp(_cracksProgress - 0.5f, 0f, 0.25f) * 4f;
            var maxSoft3 = 1f - Mathf.Clamp(_cracksProgress - 0.75f, 0f, 0.25f) * 4f;
            if (_softMaskLightBeams)
            {
                _softMaskLightBeams.softnessRange = new MinMax01(minSoft3, maxSoft3);
            }
        }

        private void TakeHit(Vector3 globalHammerPosition, bool withReward)
        {
            // Hits are ignored unless the game state is Play.
            if (_status != PEventGameState.Play)
            {
                return;
            }
            
            if (_needHealPiggy)
            {
                // Restarting the heal timer on every hit means the cracks heal only after a pause.
                ResetHealTime();
            }
            
            CracksProgress += HIT_DAMAGE;
            ShowHitScale();
            ShowPuff(globalHammerPosition);

            if (withReward)
            {
                // A rewarded hit opens a crack hole and puffs again at the hole's returned
                // position.
                ShowPuff(_crackHoles.ShowCrackHole());
            }
        }

        /// <summary>
        /// Seconds to heal from full cracks. Partial cracks heal in proportion to their size.
        /// </summary>
        private const float CRACK_HEAL_TIME = 10f;

        private void ResetHealTime()
        {
            Path.StopPath();
            
            Path
                .Wait(CRACK_HEAL_DELAY)
                .Action(() =>
                {
                    // Checked when the wait ends, because the cracks may already be at zero then.
                    if (CracksProgress <= 0f)
                    {
                        return;
                    }
                    var startProgress = CracksProgress;
                    // The heal rate is constant. For example, progress 0.3 takes 3 s to ease back
                    // to 0.
                    var time = startProgress * CRACK_HEAL_TIME;
                    Path.EasingLinear(time, startProgress, 0f, progress =>
                    {
                        CracksProgress = progress;
                    });
                });
        }
        
        /// <summary>
        /// With no position, the puff appears at a random point inside the parent area.
        /// </summary>
        public void ShowPuff(Vector3? holeGlobalPosition = null)
        {
            var nextPuff = _puffParticlesPool.Rent();
            Vector3 localPoint;
            if (holeGlobalPosition.HasValue)
            {
                // The puff is placed through localPosition, so the world point is first converted
                // into the parent's space.
                localPoint = _puffParticlesParent.InverseTransformPoint(holeGlobalPosition.Value);
                localPoint = new Vector3(
                    localPoint.x + UnityEngine.Random.Range(PUFF_HOLE_X_POS_MIN_DELTA, PUFF_HOLE_X_POS_MAX_DELTA),
                    localPoint.y + UnityEngine.Random.Range(PUFF_HOLE_Y_POS_MIN_DELTA, PUFF_HOLE_Y_POS_MAX_DELTA),
                    localPoint.z);
            }
            else
            {
                localPoint = _puffParticlesParent.GetRandomInsidePoint();
            }
            nextPuff.transform.localPosition = localPoint;

            _puffParticlesList.Add(nextPuff);
            nextPuff.ParticleSystem.Clear();
            nextPuff.ParticleSystem.Play();
            // Declared before assignment so the stop callback can remove its own path from the
            // list.
            CPath path = null;
            // When the puff's path stops, the puff is stopped, cleared, returned to the pool and
            // dropped from both lists.
            path = nextPuff.PlayAndSetOnStop(() =>
            {
                nextPuff.ParticleSystem.Stop();
                nextPuff.ParticleSystem.Clear();
                _puffParticlesPool.Return(nextPuff);
                _puffParticlesList.Remove(nextPuff);
                _puffPathList.Remove(path);
            });
            _puffPathList.Add(path);
        }

        private void ClearAllPuffs()
        {
            // Iterates backward, so entries removed from _puffPathList while stopping do not shift
            // those not yet visited.
            for (var ind = _puffPathList.Count - 1; ind >= 0; ind--)
            {
                _puffPathList[ind].StopPath();
            }
            _puffPathList.Clear();
        }

        private void ShowBreakPiggy()
        {
            Path.StopPath();
            
            // Starts from the intact image with the break light active but fully transparent.
            _mainPiggyImage.gameObject.SetActive(true);
            _brokenPiggyImage.gameObject.SetActive(false);
            _breakPiggyLight.color = _breakPiggyLight.color.SetA(0f);
            _breakPiggyLight.gameObject.SetActive(true);

            var startCracksProgress = CracksProgress;
            _isShowingBreak = true;

            Path
                .Wait(WAIT_BEFORE_BREAK_SHOW)
                .Action(() =>
                {
                    // Re-read after the wait, because hits can still add cracks during those 0.7
                    // s.
                    startCracksProgress = CracksProgress;
                    _piggyAnimator.Play(_animations[BLOW_UP]);
                })
                .EasingLinear(
                    _animations[BLOW_UP].Duration,
                    0f, 1f,
                    progress =>
                    {
                        // Progress runs 0→1 over the blow-up clip. The light stays invisible for
                        // the first half, then ramps up, for example to alpha 0.5 at progress
                        // 0.75.
                        CracksProgress = Mathf.Lerp(startCracksProgress, 1f, progress);
                        var lightA = Mathf.Clamp01((progress - 0.5f) * 2f);
                        _breakPiggyLight.color = _breakPiggyLight.color.SetA(lightA);
                    })
                .Action(ShowBlowingUp)
                .Action(SendHideScoresEvent)
                .Wait(SHOW_PIGGY_BLOWN_MIN_TIME)
                .Action(() => 
                        _isShowingBreak = false);
        }

        /// <summary>
        /// Plays the burst at the end of the crack fill: six random puffs, then the broken image.
        /// </summary>
        private void ShowBlowingUp()
        {
            _piggyAnimator.Play(_animations[IDLE]);
            
            for (var ind = 0; ind < PUFFS_ON_BREAK_COUNT; ind++)
            {
                ShowPuff();
            }
            
            foreach (var blow in _piggyBlowParticles)
            {
                blow.gameObject.SetActive(true);
                // Each effect is activated, stopped and cleared so that the Play call below starts
                // it from empty.
                blow.Stop();
                blow.Clear();
            }

            _mainPiggyImage.gameObject.SetActive(false);
            _brokenPiggyImage.gameObject.SetActive(true);
            foreach (var effect in _piggyBlowParticles)
            {
                effect.Play();
            }
            
            _breakPiggyLight.gameObject.SetActive(false);
            // The broken image has replaced the cracked one, so the cracks are reset.
            CracksProgress = 0f;
        }

        private void SendHideScoresEvent()
        {
            Model.EventManager.Invoke("HideAllScores");
        }

        private void DestroyThis()
        {
            // This binding was made directly on GlobalModel rather than through AutoBind, so it is
            // removed here by hand.
            GlobalModel.EventManager.UnBind<bool>("OnHealPiggyChanged", OnHealPiggyChanged);
        }
    }
}
