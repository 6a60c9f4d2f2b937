// Stand-in for Unity's coroutines and yield instructions, stepped once a frame by EngineLoop.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        private readonly IEnumerator _routine;
        private Func<bool> _ready = () => true;

        internal bool Done { get; set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            _routine = routine;
        }

        internal void Step()
        {
            if (Done || !_ready())
            {
                return;
            }

            if (!_routine.MoveNext())
            {
                Done = true;
                return;
            }

            var end = Time.time + (_routine.Current as WaitForSeconds)?.Seconds ?? 0f;
            // Any other yielded value, a UnityWebRequestAsyncOperation included, is not waited on
            // here, while Unity holds a yielded web request until it is done.
            _ready = _routine.Current switch
            {
                CustomYieldInstruction custom => () => !custom.keepWaiting,
                Coroutine inner => () => inner.Done,
                _ => () => Time.time >= end
            };
        }
    }
}
