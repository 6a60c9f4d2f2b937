/*
 * Countdown timers advanced by Update. One-shot timers run once and are removed; looping timers
 * are rearmed by their interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace org.ElvoMex.Core
{
    public class TimerCollection
    {
        private readonly List<Timer> _timers = new();

        public void AddOne(Action action, float delay = 1, string name = "")
        {
            _timers.Add(new Timer { Action = action, Left = delay });
        }

        public void AddLoop(Action action, float interval = 1, float delay = -1, string name = "")
        {
            // A negative delay means the first run comes after one interval.
            _timers.Add(new Timer { Action = action, Left = delay < 0 ? interval : delay, Interval = interval });
        }

        public void Update(float time)
        {
            // Iterates over a copy, so actions may add or remove timers.
            foreach (var timer in _timers.ToList())
            {
                timer.Left -= time;
                if (timer.Left > 0)
                {
                    continue;
                }

                if (timer.Interval > 0)
                {
                    // Adding the interval keeps the overshoot: with interval 1, left 0.2 and an
                    // update of 0.5, left becomes -0.3 and is rearmed to 0.7. A timer runs at most
                    // once per update.
                    timer.Left += timer.Interval;
                }
                else
                {
                    // Removed before its action runs, so a throwing action is not retried.
                    _timers.Remove(timer);
                }

                timer.Action();
            }
        }

        private class Timer
        {
            public Action Action;
            public float Left;
            public float Interval;
        }
    }
}
