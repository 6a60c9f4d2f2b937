// Stand-in for UnityEngine.Object, Component and Behaviour: no engine behind them, destroyed objects compare equal to null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        private bool _destroyed;

        public string name { get; set; }

        public static implicit operator bool(Object obj) => obj is { _destroyed: false };

        public static bool operator ==(Object a, Object b) => !a || !b ? !a && !b : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destruction happens at once here; Unity defers it until the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj)
            {
                obj.OnDestroyed();
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
        }

        internal virtual void OnDestroyed()
        {
            _destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal override void OnDestroyed()
        {
            base.OnDestroyed();
            gameObject?.Detach(this);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting this sends no OnEnable or OnDisable here, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;

        public bool isActiveAndEnabled => enabled && gameObject && gameObject.activeInHierarchy;
    }
}
