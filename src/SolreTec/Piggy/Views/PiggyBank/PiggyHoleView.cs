/*
 * Shows one crack hole. Its image turns opaque while money particles fade in over 0.12 s, hold for
 * 1.1 s, then fade out with the image over 0.12 s, after which everything is hidden. Starting a
 * new show or calling HideInstant cancels the current sequence, and IsShowing reports whether one
 * is still running.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Core.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.Piggy.Views.PiggyBank
{
    public class PiggyHoleView : MonoBehaviourPath
    {
        [SerializeField] private Image _holeImage;
        [SerializeField] private ParticleSystem _moneyParticles;
        [SerializeField] private CanvasGroup _moneyParticlesCanvas;

        private const float SHOW_ANIMATION_START_TIME = 0.12f;
        private const float SHOW_ANIMATION_WAIT_TIME = 1.10f;
        private const float SHOW_ANIMATION_END_TIME = 0.12f;
        private CPath _showAnimationPath;
        
        /// <summary>
        /// False after HideInstant, because it clears the path, and false once the sequence ends,
        /// since the sequence finishes by calling HideInstant.
        /// </summary>
        public bool IsShowing => _showAnimationPath?.IsPlaying ?? false;

        private void Awake()
        {
            // Every hole starts hidden, with particles stopped and inactive.
            HideInstant();
        }

        public void ShowAnimated()
        {
            // Cancels an earlier show so two sequences do not fight over the alpha values.
            _showAnimationPath?.StopPath();
                
            _holeImage.color = _holeImage.color.SetA(1f);
            
            _moneyParticles.Play();
            // The canvas starts transparent, so the particles stay invisible until the fade-in.
            _moneyParticlesCanvas.alpha = 0f;
            _moneyParticles.gameObject.SetActive(true);
            _showAnimationPath = CreateNewPath()
                .EasingSineEaseIn(SHOW_ANIMATION_START_TIME, 0f, 1f, progress =>
                {
                    _moneyParticlesCanvas.alpha = progress;
                })
                .Wait(SHOW_ANIMATION_WAIT_TIME)
                .EasingSineEaseOut(SHOW_ANIMATION_END_TIME, 1f, 0f, progress =>
                {
                    _holeImage.color = _holeImage.color.SetA(progress);
                    _moneyParticlesCanvas.alpha = progress;
                })
                .Action(HideInstant);
        }

        public void HideInstant()
        {
            _showAnimationPath?.StopPath();
            _showAnimationPath = null;
            _holeImage.color = _holeImage.color.SetA(0f);
            
            _moneyParticles.Stop();
            _moneyParticles.Clear();
            _moneyParticlesCanvas.alpha = 0f;
            _moneyParticles.gameObject.SetActive(false);
        }
    }
}
