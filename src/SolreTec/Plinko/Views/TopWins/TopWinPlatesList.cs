/*
 * Keeps the top-wins list in sync with the model's TopWins entry and runs a repeating glow sweep
 * over its visible plates. The list is rebuilt on start, whenever TopWins changes, and every 60
 * seconds through a wait on Path that UpdateList schedules again each time. A missing or empty
 * list hides the whole object. While the list is enabled, a coroutine plays each active plate's
 * glow forward, then backward, then pauses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Tools.Lists;
using SolreTec.Common.Internal.Middleware;
using UnityEngine;

namespace SolreTec.Plinko.Views.TopWins
{
    public class TopWinPlatesList : RectScaledItemsLinkedListPool<TopWinPlate, MwPlinkoTopWinData>
    {
        private const float REFRESH_PANEL_TIME = 60f;

        #region Glow Options

        [Header("Glow Options")]
        [SerializeField]
        private float _glowDelay = 0.3f;
        [SerializeField]
        private float _glowBetweenWaveBack = 0.3f;
        [SerializeField]
        private float _glowPause = 1f;

        #endregion

        public TopWinPlatesList()
        {
            AddEnable(OnEnableThis);
            AddDisable(OnDisableThis);
        }

        protected override void BindOnStart()
        {
            base.BindOnStart();
            AutoBind(Constants.OnChanged("TopWins"), UpdateList);
            UpdateList();
        }

        protected void UpdateList()
        {
            var topWins = Model.Get<List<MwPlinkoTopWinData>>("TopWins");
            
            // Cancelling the pending wait first makes each change restart the 60-second timer
            // instead of adding a second one; the hide branch leaves no timer running.
            Path.StopPath();
            
            if (topWins == null || topWins.Count == 0)
            {
                Hide();
                return;
            }
            
            Show();
            
            RefreshList(topWins);
            
            // This chain keeps going until the next call to UpdateList stops the path.
            Path.Wait(REFRESH_PANEL_TIME).Action(UpdateList);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        private void OnEnableThis()
        {
            StartCoroutine(AnimGlow());
        }
        
        private void OnDisableThis()
        {
            // Stopping coroutines here ends the endless glow loop, and OnEnableThis starts a fresh
            // one, so re-enabling never runs two loops.
            StopAllCoroutines();
        }
        
        /// <summary>
        /// Each cycle lights active plates top to bottom with _glowDelay between them, waits
        /// _glowBetweenWaveBack, goes bottom to top only if more than one plate is active, then
        /// waits _glowPause. With 3 active plates and the default values, one cycle takes 0.9 + 0.3
        /// + 0.9 + 1 = 3.1 s.
        /// </summary>
        private IEnumerator AnimGlow()
        {
            while (true)
            {
                var itemsList = GetListUI;

                for (var i=0; i<itemsList.Count; ++i)
                {
                    if (itemsList[i].GameObject.activeSelf)
                    {
                        if (itemsList[i].GlowAnim != null)
                            itemsList[i].GlowAnim.Play();
                        yield return new WaitForSeconds(_glowDelay);
                    }
                }
                yield return new WaitForSeconds(_glowBetweenWaveBack);
                
                if (itemsList.Count(obj => obj.GameObject.activeSelf) > 1)
                {
                    for (var i=itemsList.Count-1; i>=0; --i)
                    {
                        if (itemsList[i].GameObject.activeSelf)
                        {
                            if (itemsList[i].GlowAnim != null)
                                itemsList[i].GlowAnim.Play();
                            yield return new WaitForSeconds(_glowDelay);
                        }
                    }
                }
                
                yield return new WaitForSeconds(_glowPause);
            }
        }
    }
}
