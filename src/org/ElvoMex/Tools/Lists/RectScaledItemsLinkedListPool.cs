/*
 * Binds a list of data to pooled item views. Items that already show equal data are reused; others
 * are recycled or instantiated. Leftover items are deactivated but kept.
 */
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core;
using UnityEngine;

namespace org.ElvoMex.Tools.Lists
{
    public class RectScaledItemsLinkedListPool<TItem, TData> : Binder
        where TItem : ASimplePoolableLinkedItem<TData>
        where TData : class
    {
        [SerializeField]
        private TItem _itemPrefab;

        private readonly List<TItem> _items = new();

        protected List<TItem> GetListUI => _items;

        protected void RefreshList(List<TData> dataList)
        {
            var free = new List<TItem>(_items);
            var kept = new List<TItem>();
            foreach (var data in dataList)
            {
                // Items without data never match. When nothing matches, null is stored, so kept
                // stays aligned with dataList by index.
                var item = free.FirstOrDefault(i => i.Data != null && i.EqualsItem(data));
                free.Remove(item);
                kept.Add(item);
            }

            _items.Clear();
            foreach (var data in dataList)
            {
                // Uses the matched item first, else any unmatched item, else a new instance.
                var item = kept[_items.Count] ?? free.FirstOrDefault() ?? Instantiate(_itemPrefab, transform);
                free.Remove(item);
                _items.Add(item);
                item.GameObject.SetActive(true);
                item.SetData(data, _items.Count - 1);
            }

            // Inactive leftovers stay at the end of _items, so GetListUI returns them after the
            // active items.
            foreach (var item in free)
            {
                item.GameObject.SetActive(false);
                _items.Add(item);
            }
        }
    }
}
