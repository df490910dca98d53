// Stand-in for UnityEngine.Transform: position, rotation and scale relative to the parent, and the
// hierarchy of children. Every GameObject carries a RectTransform (a Transform), as UI objects do.
using System.Collections.Generic;

namespace UnityEngine {
    public class Transform : Component {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 localPos;
        private Quaternion localRot = Quaternion.identity;
        private Vector3 localScl = Vector3.one;

        protected Transform() { }

        public Transform parent { get { return parentTransform; } }
        public int childCount { get { return children.Count; } }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        public Vector3 position {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }
        public Quaternion rotation {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }
        private Vector3 lossyScale { get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); } }

        /// <summary>
        /// Scales by the per-axis product of the ancestors' scales and then rotates. So a child
        /// rotated under a parent with non-uniform scale lands elsewhere than in Unity, whose
        /// matrix keeps the resulting skew.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p) {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays) {
            for (Transform t = p; t != null; t = t.parentTransform)
                if (t == this) { Debug.LogError("Can't make a transform its own ancestor."); return; }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            SetParentRaw(p);
            if (worldPositionStays) {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
            }
            if (go != null) EngineLoop.SyncTree(go);
        }

        internal void SetParentRaw(Transform p) {
            if (parentTransform != null) parentTransform.RemoveChild(this);
            parentTransform = Alive(p) ? p : null;
            if (parentTransform != null) parentTransform.children.Add(this);
        }

        // By reference: a destroyed object equals every other destroyed one under ==.
        internal void RemoveChild(Transform child) {
            int i = children.FindIndex(t => ReferenceEquals(t, child));
            if (i >= 0) children.RemoveAt(i);
        }

        internal virtual void CopyFrom(Transform other) {
            localPos = other.localPos;
            localRot = other.localRot;
            localScl = other.localScl;
        }

        // A child by name, or a descendant by path ("a/b").
        public Transform Find(string n) {
            Transform current = this;
            foreach (string part in n.Split('/')) {
                Transform next = null;
                foreach (Transform child in current.children) if (child.name == part && !child.destroyed) { next = child; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public void SetSiblingIndex(int index) {
            // A root transform keeps its place here, while Unity reorders it among the scene's
            // root objects.
            if (parentTransform == null) return;
            parentTransform.RemoveChild(this);
            parentTransform.children.Insert(Mathf.Clamp(index, 0, parentTransform.children.Count), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
    }
}
