/*
 * Reuses instances of a component prefab under one parent. Rent pops a free instance or
 * instantiates a new one, then activates it. Return deactivates the instance and pushes it back on
 * the stack. PreloadAsync fills the stack over several frames with a coroutine, run on a helper
 * component added to the parent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolreTec.ObjectPool
{
    public class GameObjectPool<T> where T : Component
    {
        private readonly T _prefab;
        private readonly Transform _parent;
        private readonly Stack<T> _free = new();

        public GameObjectPool(T prefab, Transform parent)
        {
            _prefab = prefab;
            _parent = parent;
        }

        public void PreloadAsync(int count, int perFrame)
        {
            // Each call adds another runner component to the parent.
            _parent.gameObject.AddComponent<PreloadRunner>().StartCoroutine(Preload(count, perFrame));
        }

        public T Rent()
        {
            var item = _free.Count > 0 ? _free.Pop() : Object.Instantiate(_prefab, _parent);
            item.gameObject.SetActive(true);
            return item;
        }

        public void Return(T item)
        {
            item.gameObject.SetActive(false);
            _free.Push(item);
        }

        private IEnumerator Preload(int count, int perFrame)
        {
            // Counts only free items, so preloading to 10 with 4 already free creates 6; items
            // that are rented out don't count.
            while (_free.Count < count)
            {
                for (var i = 0; i < perFrame && _free.Count < count; i++)
                {
                    Return(Object.Instantiate(_prefab, _parent));
                }

                // Yields after each batch of perFrame, which spreads instantiation across frames.
                yield return null;
            }
        }

        private class PreloadRunner : MonoBehaviour
        {
        }
    }
}
