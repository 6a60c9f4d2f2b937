/*
 * Extension helpers that pick a random element of a sequence or a random point inside a
 * RectTransform's size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SolreTec.Common.Utils
{
    public static class CollectionUtils
    {
        public static T RandomElement<T>(this IEnumerable<T> source, bool orDefault = true)
        {
            // Enumerates the sequence once. An empty sequence gives default or throws, as
            // orDefault chooses.
            var items = source.ToList();
            if (items.Count == 0)
            {
                return orDefault ? default : throw new InvalidOperationException("Sequence contains no elements");
            }

            // The int overload of Random.Range excludes its maximum, so the index stays below
            // Count.
            return items[UnityEngine.Random.Range(0, items.Count)];
        }

        public static Vector3 GetRandomInsidePoint(this RectTransform rectTransform)
        {
            var size = rectTransform.sizeDelta;
            // The point is relative to the rect's centre: a 100x50 rect gives x in -50..50 and y
            // in -25..25.
            return new Vector3(UnityEngine.Random.Range(-size.x / 2f, size.x / 2f), UnityEngine.Random.Range(-size.y / 2f, size.y / 2f));
        }
    }
}
