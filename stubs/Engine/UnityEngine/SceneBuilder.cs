// Stand-in for a Unity scene, which is not written here: gives each null serialized reference of a component a new blank object of its type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class SceneBuilder
    {
        private const int MAX_DEPTH = 6;

        public static T Create<T>(Transform parent = null) where T : Component
        {
            var gameObject = new GameObject(typeof(T).Name, typeof(RectTransform));
            gameObject.SetActive(false);
            gameObject.transform.SetParent(parent);
            var component = gameObject.AddComponent<T>();
            FillBlanks(component);
            gameObject.SetActive(true);
            return component;
        }

        public static void FillBlanks(Component component)
        {
            Fill(component, component.transform, 0);
        }

        private static void Fill(object target, Transform owner, int depth)
        {
            foreach (var field in Object.SerializedFields(target.GetType()).Where(f => f.GetValue(target) == null))
            {
                field.SetValue(target, Blank(field.FieldType, owner, depth));
            }
        }

        private static object Blank(Type type, Transform owner, int depth)
        {
            if (type == typeof(string))
            {
                return "";
            }

            if (depth > MAX_DEPTH || type.IsAbstract || type.IsInterface)
            {
                return null;
            }

            // Unity gives an unassigned serialized array zero elements; here it gets two blank
            // ones.
            if (type.IsArray)
            {
                var array = Array.CreateInstance(type.GetElementType(), 2);
                for (var i = 0; i < array.Length; i++)
                {
                    array.SetValue(Blank(type.GetElementType(), owner, depth), i);
                }

                return array;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }

            // Unity leaves an unassigned object reference null when a scene loads; here each one
            // gets a new child GameObject under the owner, carrying a blank component that is
            // filled in turn.
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
            {
                var gameObject = new GameObject(type.Name, typeof(RectTransform));
                gameObject.transform.SetParent(owner);
                if (type == typeof(GameObject))
                {
                    return gameObject;
                }

                var component = typeof(Transform).IsAssignableFrom(type) ? gameObject.transform : gameObject.AddComponent(type);
                Fill(component, gameObject.transform, depth + 1);
                return component;
            }

            if (type.IsClass && (typeof(Object).IsAssignableFrom(type) || type.IsDefined(typeof(SerializableAttribute), false)))
            {
                var instance = Activator.CreateInstance(type, true);
                Fill(instance, owner, depth + 1);
                return instance;
            }

            return null;
        }
    }
}
