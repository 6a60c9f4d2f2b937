/*
 * Runs delayed and repeating callbacks for a MonoBehaviourPath by advancing one timer collection
 * each frame after the base Update. The timers use Time.deltaTime, so they follow Time.timeScale.
 */
using System;
using UnityEngine;

namespace org.ElvoMex.Core
{
    public class MonoBehaviourPathEx : MonoBehaviourPath
    {
        private readonly TimerCollection _timerCollection = new();

        protected override void Update()
        {
            base.Update();
            _timerCollection.Update(Time.deltaTime);
        }

        /// <summary>
        /// Set action after [ delay ] second;
        /// </summary>
        public void AddOne(Action action, float delay = 1, string name = "")
        {
            _timerCollection.AddOne(action, delay, name);
        }

        public void AddLoop(Action action, float interval = 1, float delay = -1, string name = "")
        {
            _timerCollection.AddLoop(action, interval, delay, name);
        }
    }
}
