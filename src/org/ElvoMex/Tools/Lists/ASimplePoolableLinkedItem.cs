/*
 * Base for list items that hold data, take new data with their index, and tell whether they
 * already show given data.
 */
using org.ElvoMex.Core;
using UnityEngine;

namespace org.ElvoMex.Tools.Lists
{
    public abstract class ASimplePoolableLinkedItem<T> : Binder
    {
        public T Data { get; protected set; }

        public GameObject GameObject => gameObject;

        public abstract void SetData(T data, int index);

        public abstract bool EqualsItem(T data);
    }
}
