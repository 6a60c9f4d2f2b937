// Stand-in for Unity's player loop: the example and the tests call Tick once a frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<MonoBehaviour> Behaviours = new();
        internal static readonly List<Coroutine> Coroutines = new();
        internal static readonly List<Action> FrameActions = new();

        public static void Tick(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = deltaTime;
            Time.unscaledDeltaTime = deltaTime;
            Time.time += deltaTime;

            var behaviours = Behaviours.Where(b => b.isActiveAndEnabled).ToList();
            foreach (var behaviour in behaviours.Where(b => !b.Started))
            {
                behaviour.Started = true;
                behaviour.CallMessage("Start");
            }

            foreach (var behaviour in behaviours.Where(b => b.isActiveAndEnabled))
            {
                behaviour.CallMessage("Update");
            }

            // Unity stops a coroutine when its object is deactivated; here it is only skipped
            // while the object is inactive and resumes once the object is active again.
            foreach (var coroutine in Coroutines.ToList().Where(c => c.Owner && c.Owner.gameObject.activeInHierarchy))
            {
                coroutine.Step();
            }

            Coroutines.RemoveAll(c => c.Done || !c.Owner);
            foreach (var action in FrameActions.ToList())
            {
                action();
            }
        }

        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (var time = 0f; time < seconds; time += deltaTime)
            {
                Tick(deltaTime);
            }
        }
    }
}
