// Stand-in for UnityEngine's Transform (hierarchy, sibling order, local/world TRS) and RectTransform.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parent0;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal List<Transform> Siblings => parent0 != null ? parent0.children : Engine.roots;

        public Transform parent => parent0;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var was = gameObject.activeInHierarchy;
            Attach(p, worldPositionStays);
            if (was != gameObject.activeInHierarchy) Engine.Refresh(gameObject);
        }

        internal void Attach(Transform p, bool worldPositionStays)
        {
            if (p == parent0) return;
            Vector3 pos = position, scale = lossyScale;
            var rot = rotation;
            Siblings.Remove(this);
            parent0 = p;
            Siblings.Add(this);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            var ps = p != null ? p.lossyScale : Vector3.one;
            localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public int GetSiblingIndex() => Siblings.IndexOf(this);
        public void SetSiblingIndex(int i) { var s = Siblings; s.Remove(this); s.Insert(Mathf.Clamp(i, 0, s.Count), this); }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }


        public Vector3 position
        {
            get => parent0 == null ? localPosition : parent0.TransformPoint(localPosition);
            set => localPosition = parent0 == null ? value : parent0.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent0 == null ? localRotation : parent0.rotation * localRotation;
            set => localRotation = parent0 == null ? value : Quaternion.Inverse(parent0.rotation) * value;
        }

        public Vector3 lossyScale => parent0 == null ? localScale : Vector3.Scale(parent0.lossyScale, localScale);
        public Vector3 up => rotation * Vector3.up;

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parent0 == null ? v : parent0.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parent0 != null) p = parent0.InverseTransformPoint(p);
            var v = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }
    }

    // Every GameObject has one Transform; make it a RectTransform with new GameObject(name, typeof(RectTransform))
    // or AddComponent<RectTransform>(), which replaces the plain Transform (same parent, children and values).
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Anchors, pivot and parent size are ignored: this is just the x and y of localPosition,
        /// whereas in Unity the value is measured from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
