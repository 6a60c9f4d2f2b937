// Stand-in for UnityEngine.MonoBehaviour: Unity's messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) found by name and sent by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new();

        private bool _awoken;

        internal bool Started { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            EngineLoop.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                coroutine.Done = true;
            }
        }

        public void StopAllCoroutines()
        {
            EngineLoop.Coroutines.ForEach(c => c.Done |= c.Owner == this);
        }

        internal void SetActiveState(bool active)
        {
            if (active)
            {
                if (!_awoken)
                {
                    _awoken = true;
                    CallMessage("Awake");
                }

                if (enabled)
                {
                    CallMessage("OnEnable");
                }

                return;
            }

            if (enabled)
            {
                CallMessage("OnDisable");
            }

            StopAllCoroutines();
        }

        internal void CallMessage(string message)
        {
            var key = (GetType(), message);
            if (!_messages.TryGetValue(key, out var method))
            {
                for (var type = GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                        null, Type.EmptyTypes, null);
                }

                _messages[key] = method;
            }

            // A message returning IEnumerator, such as a coroutine Start, cannot bind to Action
            // and throws here; Unity starts it as a coroutine.
            if (method != null)
            {
                ((Action)Delegate.CreateDelegate(typeof(Action), this, method))();
            }
        }

        internal override void OnDestroyed()
        {
            if (isActiveAndEnabled)
            {
                SetActiveState(false);
            }

            if (_awoken)
            {
                CallMessage("OnDestroy");
            }

            EngineLoop.Behaviours.Remove(this);
            base.OnDestroyed();
        }
    }
}
