/*
 * Time-driven sequence of steps, each with a duration and an optional update that receives
 * progress from 0 to 1. DoUpdate advances the clock and finishes every step whose time has passed,
 * carrying leftover time into the next step. At the end it loops or stops. StopPath clears the
 * steps and fires the stop callback once.
 */
using System;
using System.Collections.Generic;

namespace org.ElvoMex.Core.Path
{
    public class CPath
    {
        private readonly List<(float Duration, Action<float> Update)> _steps = new();
        private int _index;
        private float _time;
        /// <summary>
        /// Bumped by StopPath, so DoUpdate can tell that a step stopped or restarted the path.
        /// </summary>
        private int _version;
        private Action _onStop;

        public bool IsPlaying => _steps.Count > 0;

        internal bool Loop { get; set; }

        public static CPath Create()
        {
            return new CPath();
        }

        public CPath Wait(float time)
        {
            return Add(time, null);
        }

        public CPath Action(Action action)
        {
            // Zero duration, so the action runs as soon as the path reaches it.
            return Add(0f, _ => action());
        }

        public CPath Stop(Action onStop)
        {
            _onStop = onStop;
            return this;
        }

        internal CPath Add(float duration, Action<float> update)
        {
            _steps.Add((duration, update));
            return this;
        }

        public void DoUpdate(float time)
        {
            if (_steps.Count == 0)
            {
                return;
            }

            var version = _version;
            _time += time;
            while (_index < _steps.Count)
            {
                var step = _steps[_index];
                // With steps of 1s and 2s and 1.5s elapsed, the first step gets 1f, 0.5s carries
                // over, and the second step gets 0.25.
                if (_time < step.Duration)
                {
                    step.Update?.Invoke(_time / step.Duration);
                    return;
                }

                _time -= step.Duration;
                _index++;
                step.Update?.Invoke(1f);
                // If a step stopped the path, this update ends, so new steps are not advanced with
                // old time.
                if (version != _version)
                {
                    return;
                }
            }

            if (Loop)
            {
                _index = 0;
                return;
            }

            StopPath();
        }

        public void StopPath()
        {
            // The callback is taken and cleared before it is invoked, so it runs once and may
            // queue new steps on this path.
            var onStop = _onStop;
            _steps.Clear();
            _index = 0;
            _time = 0f;
            _onStop = null;
            _version++;
            onStop?.Invoke();
        }
    }
}
