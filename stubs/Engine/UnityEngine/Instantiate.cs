// Stand-in for UnityEngine.Object.Instantiate: clones a GameObject with its children and components, copies serialized fields and points references inside the clone at the clone's own parts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class Object
    {
        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            // Only GameObjects and Components are handled; other Objects, such as a
            // ScriptableObject, fail this cast, while Unity clones them.
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CloneHierarchy(source, null, map);
            clone.transform.SetParent(parent);
            foreach (var (from, to) in map.Where(p => p.Key is Component && p.Key is not Transform).ToList())
            {
                foreach (var field in SerializedFields(from.GetType()))
                {
                    field.SetValue(to, CopyValue(field.GetValue(from), map));
                }
            }

            clone.SetActive(source.activeSelf);
            return (T)map[original];
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A public field marked [NonSerialized], which Unity skips, is copied here,
                    // while state kept in properties, such as enabled, Image.color or
                    // CanvasGroup.alpha, which Unity copies, is not.
                    if (field.IsPublic && !field.IsInitOnly || field.IsDefined(typeof(SerializeField)))
                    {
                        yield return field;
                    }
                }
            }
        }

        private static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            // Every clone keeps its source's name; Unity appends "(Clone)" to the root's name.
            var clone = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            clone.SetActive(false);
            clone.transform.SetParent(parent);
            if (parent != null)
            {
                clone.SetActive(source.activeSelf);
            }

            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform rect)
            {
                ((RectTransform)clone.transform).sizeDelta = rect.sizeDelta;
            }

            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var component in source.GetComponents<Component>().Where(c => c is not Transform))
            {
                map[component] = clone.AddComponent(component.GetType());
            }

            foreach (var child in source.transform.Children.ToList())
            {
                CloneHierarchy(child.gameObject, clone.transform, map);
            }

            return clone;
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object obj:
                    return map.GetValueOrDefault(obj, obj);
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }

                    return copy;
                case not null when value.GetType().IsClass && value.GetType().IsDefined(typeof(SerializableAttribute), false) && value is not string:
                    var instance = RuntimeHelpers.GetUninitializedObject(value.GetType());
                    foreach (var field in SerializedFields(value.GetType()))
                    {
                        field.SetValue(instance, CopyValue(field.GetValue(value), map));
                    }

                    return instance;
                default:
                    return value;
            }
        }
    }
}
