// Stand-in for the Unity engine: Transform and RectTransform hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 _localPosition = Vector3.zero;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentRef == null ? _localPosition : parentRef.TransformPoint(_localPosition);
            set => _localPosition = parentRef == null ? value : parentRef.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentRef == null ? _localRotation : parentRef.rotation * _localRotation;
            set => _localRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale
        {
            get => parentRef == null ? _localScale : Vector3.Scale(parentRef.lossyScale, _localScale);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = _localRotation * Vector3.Scale(_localScale, p) + _localPosition;
            return parentRef == null ? v : parentRef.TransformPoint(v);
        }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentRef == null ? p : parentRef.InverseTransformPoint(p);
            v = Quaternion.Inverse(_localRotation) * (v - _localPosition);
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Transform parent { get => parentRef; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentRef != null) t = t.parentRef; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            SetParentRaw(p, worldPositionStays);
            if (gameObjectRef != null) Lifecycle.UpdateTree(gameObjectRef);
        }

        // Re-parents without running lifecycle messages.
        internal void SetParentRaw(Transform p, bool worldPositionStays)
        {
            if (p != null && p.destroyed) p = null;
            if (ReferenceEquals(p, parentRef)) return;
            for (var t = p; t != null; t = t.parentRef) if (ReferenceEquals(t, this)) return; // no cycles
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (parentRef != null) parentRef.children.Remove(this);
            else Lifecycle.RemoveRoot(gameObjectRef);
            parentRef = p;
            if (p != null) p.children.Add(this);
            else Lifecycle.AddRoot(gameObjectRef);
            if (worldPositionStays)
            {
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
                position = wp;
            }
        }

        public Transform Find(string path)
        {
            if (path == null) return null;
            Transform t = this;
            foreach (var seg in path.Split('/'))
            {
                if (seg.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.children) if (c.gameObjectRef.name == seg) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string path) => Find(path);

        public int GetSiblingIndex() => parentRef == null ? Lifecycle.RootIndex(gameObjectRef) : parentRef.children.IndexOf(this);
        /// <summary>
        /// Root objects keep their order here. Unity also reorders root objects within the scene.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (parentRef == null) return;
            parentRef.children.Remove(this);
            parentRef.children.Insert(System.Math.Max(0, System.Math.Min(index, parentRef.children.Count)), this);
        }
        public void Rotate(float x, float y, float z) => _localRotation = _localRotation * Quaternion.Euler(x, y, z);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // A RectTransform replacing this plain transform (AddComponent<RectTransform>).
        internal void TakeOver(Transform old)
        {
            gameObjectRef = old.gameObjectRef;
            _localPosition = old._localPosition; _localRotation = old._localRotation; _localScale = old._localScale;
            parentRef = old.parentRef;
            if (parentRef != null) parentRef.children[parentRef.children.IndexOf(old)] = this;
            foreach (var c in old.children) { c.parentRef = this; children.Add(c); }
            old.children.Clear();
            old.destroyed = true;
        }

        internal virtual void CopyFrom(Transform src)
        {
            _localPosition = src._localPosition; _localRotation = src._localRotation; _localScale = src._localScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// The size comes from sizeDelta alone. In Unity, where anchorMin and anchorMax differ, the
        /// parent's size is added along that axis.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        /// <summary>
        /// This reads and writes the x and y of localPosition. Unity measures anchoredPosition from
        /// the anchor reference point, which matches localPosition only when the anchors sit at the
        /// parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size) =>
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        public enum Axis { Horizontal, Vertical }

        internal override void CopyFrom(Transform src)
        {
            base.CopyFrom(src);
            if (src is RectTransform r) { sizeDelta = r.sizeDelta; pivot = r.pivot; anchorMin = r.anchorMin; anchorMax = r.anchorMax; }
        }
    }
}
