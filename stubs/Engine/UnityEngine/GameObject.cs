// Stand-in for UnityEngine.GameObject: holds its components and transform; activation and destruction send the Unity messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new();

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            foreach (var type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (component is MonoBehaviour behaviour)
            {
                EngineLoop.Behaviours.Add(behaviour);
                if (activeInHierarchy)
                {
                    behaviour.SetActiveState(true);
                }
            }

            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }

            var wasActive = activeInHierarchy;
            activeSelf = value;
            if (wasActive != activeInHierarchy)
            {
                Propagate(activeInHierarchy);
            }
        }

        private void Propagate(bool active)
        {
            foreach (var behaviour in _components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.SetActiveState(active);
            }

            foreach (var child in transform.Children.Where(c => c.gameObject.activeSelf).ToList())
            {
                child.gameObject.Propagate(active);
            }
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            _components.Add(component);
        }

        internal void Detach(Component component)
        {
            _components.Remove(component);
        }

        internal override void OnDestroyed()
        {
            foreach (var child in transform.Children.ToList())
            {
                Destroy(child.gameObject);
            }

            transform.SetParent(null);
            foreach (var component in _components.Where(c => c != transform).ToList())
            {
                Destroy(component);
            }

            base.OnDestroyed();
        }
    }
}
