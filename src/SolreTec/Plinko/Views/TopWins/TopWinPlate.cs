/*
 * Shows one pooled entry of the top-wins list: the formatted win value, a relative time-ago label,
 * and a visual style picked by the entry's index in the list. SetData fills the texts, stores the
 * data and switches the style. The value text is redrawn from the stored Data whenever the model's
 * ValueFormat or Currency changes. Switching style hides the old option's objects and shows the
 * new ones, swaps the sprites and time color, and animates the plate width toward the new option's
 * PanelWidth.
 */
using System;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Core.Utils;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Anims.AnimCore;
using org.ElvoMex.Tools.Lists;
using SolreTec.Common.Internal.Middleware;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Text = org.ElvoMex.Core.Translation.Text;

namespace SolreTec.Plinko.Views.TopWins
{
    public class TopWinPlate : ASimplePoolableLinkedItem<MwPlinkoTopWinData>
    {
        [SerializeField]
        private Image _backgroundImage;
        [SerializeField]
        private Image _backgroundGlowImage;
        [SerializeField]
        private TMP_Text _winValueText;
        [SerializeField]
        private TMP_Text _winTimeText;
        [SerializeField]
        private float _changeSizeTime = 0.25f;

        [Space] 
        [SerializeField]
        private TopWinPlateOptions[] _panelsOptions;
        [SerializeField]
        private AxAnim _glowAnim;
        
        public AxAnim GlowAnim => _glowAnim;

        private TopWinPlateOptions _currentOptions;
        private RectTransform _rectTransform;
        private RectTransform RectTransform
        {
            get
            {
                if (!_rectTransform)
                {
                    _rectTransform = transform as RectTransform;
                }
                
                return _rectTransform;
            }
        }

        
        /// <summary>
        /// Bind and UnBind are registered here, so the value-format subscriptions last from start
        /// until destroy; UnBind passes the same handler so that removal matches.
        /// </summary>
        public TopWinPlate()
        {
            AddStart(Bind);
            AddDestroy(UnBind);
        }

        private void Bind()
        {
            Model.EventManager.Bind(Constants.OnChanged("ValueFormat"), OnValueFormatChanged);
            Model.EventManager.Bind(Constants.OnChanged("Currency"), OnValueFormatChanged);
        }

        private void UnBind()
        {
            Model.EventManager.UnBind(Constants.OnChanged("ValueFormat"), OnValueFormatChanged);
            Model.EventManager.UnBind(Constants.OnChanged("Currency"), OnValueFormatChanged);
        }

        private void OnValueFormatChanged()
        {
            // A format change can arrive before SetData has stored any data, and then there is
            // nothing to redraw.
            if (Data == null)
            {
                return;
            }
            
            UpdateValueText(Data.Value);
        }

        public override void SetData(MwPlinkoTopWinData data, int index)
        {
            // A null item leaves the plate showing its previous data and style.
            if (data == null)
            {
                return;
            }

            UpdateValueText(data.Value);
            UpdateWinTimeText(data.CreatedAt);

            Data = data;
            UpdatePlateOptions(index);
        }

        private void UpdateValueText(long value)
        {
            _winValueText.text = GameUtils.FormatValue(value);
        }

        private void UpdateWinTimeText(long timeCreated)
        {
            // Elapsed time is now minus CreatedAt in Unix seconds, and the largest nonzero unit
            // wins: 90061 s is 1 day, 1 h, 1 min and 1 s, so it shows the days label with 1, while
            // 59 s shows the newly label. A CreatedAt in the future gives a span whose parts are
            // all zero or negative, so it also shows newly.
            TimeSpan timeFromWin = TimeSpan.FromSeconds(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - timeCreated);
            if (timeFromWin.Days > 0)
            {
                _winTimeText.text = Text.Get("app.plinko.top_wins.time_ago.days", timeFromWin.Days);
            }
            else if (timeFromWin.Hours > 0)
            {
                _winTimeText.text = Text.Get("app.plinko.top_wins.time_ago.hours", timeFromWin.Hours);
            }
            else if (timeFromWin.Minutes > 0)
            {
                _winTimeText.text = Text.Get("app.plinko.top_wins.time_ago.minutes", timeFromWin.Minutes);
            }
            else
            {
                _winTimeText.text = Text.Get("app.plinko.top_wins.time_ago.newly");
            }
        }

        private void UpdatePlateOptions(int index)
        {
            // Indexes past the end clamp to the last option, so with 3 options every index from 2
            // upward shares option 2.
            var optionIndex = index >= _panelsOptions.Length ? _panelsOptions.Length - 1 : index;
            var rightOptions = _panelsOptions[optionIndex];

            // Keeping the same option skips the hide/show and the resize, so a recycled plate that
            // keeps its rank does not restart its width animation.
            if (_currentOptions != null && _currentOptions == rightOptions)
            {
                return;
            }
            
            _currentOptions?.Hide();
            
            _currentOptions = rightOptions;
            _currentOptions.Show();
            
            _backgroundImage.sprite = _currentOptions.BackgroundSprite;
            _backgroundGlowImage.sprite = _currentOptions.BackgroundGlowSprite;
            _winTimeText.color = _currentOptions.TimeTextColor;
            
            // Width eases linearly from the current width to PanelWidth over _changeSizeTime, and
            // height stays at the captured start value.
            var startSize = RectTransform.sizeDelta;
            Path.StopPath();
            EasingPath.EasingLinear(Path, _changeSizeTime, 0f, 1f, (progress) =>
            {
                RectTransform.sizeDelta = startSize.SetX(Mathf.Lerp(startSize.x, _currentOptions.PanelWidth, progress));
            });
        }

        /// <summary>
        /// Items are matched by Guid alone, not by value or time.
        /// </summary>
        public override bool EqualsItem(MwPlinkoTopWinData data)
        {
            return Data.Guid == data.Guid;
        }

        [Serializable]
        private class TopWinPlateOptions
        {
            public Sprite BackgroundSprite;
            public Sprite BackgroundGlowSprite;
            public GameObject[] ShowObjects;
            public Color TimeTextColor;
            public float PanelWidth;

            public void Show()
            {
                foreach (var showObject in ShowObjects)
                {
                    showObject.SetActive(true);
                }
            }

            public void Hide()
            {
                foreach (var showObject in ShowObjects)
                {
                    showObject.SetActive(false);
                }
            }
        }
    }
}
