// Stand-in for UnityEngine.Transform and RectTransform: a parent chain of positions, no rotation, scale kept per object.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> Children = new();

        public Transform parent { get; private set; }

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            // Sums the parents' offsets and ignores their scale, unlike Unity.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public int childCount => Children.Count;

        public Transform GetChild(int index) => Children[index];

        public void SetParent(Transform newParent)
        {
            parent?.Children.Remove(this);
            // Keeps localPosition, where Unity keeps world position by default.
            parent = newParent;
            newParent?.Children.Add(this);
        }

        public Vector3 InverseTransformPoint(Vector3 point) => point - position;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
