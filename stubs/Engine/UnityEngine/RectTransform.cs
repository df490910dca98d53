// Stand-in for UnityEngine.RectTransform: holds anchors, pivot, size and anchored position. The
// anchored position is the local position's x and y (as for centred anchors); no layout is done.
namespace UnityEngine {
    public sealed class RectTransform : Transform {
        private Vector2 min = new Vector2(0.5f, 0.5f), max = new Vector2(0.5f, 0.5f), pivotPoint = new Vector2(0.5f, 0.5f);
        private Vector2 size = new Vector2(100f, 100f);

        private RectTransform() { }

        public Vector2 anchorMin { get { return min; } set { min = value; } }
        public Vector2 anchorMax { get { return max; } set { max = value; } }
        public Vector2 sizeDelta { get { return size; } set { size = value; } }

        public Vector2 anchoredPosition {
            get { Vector3 p = localPosition; return new Vector2(p.x, p.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        // The size grows with the parent's along stretched anchors.
        public Rect rect {
            get {
                RectTransform p = parent as RectTransform;
                Vector2 parentSize = p != null ? p.rect.size : new Vector2(Screen.width, Screen.height);
                Vector2 s = size + Vector2.Scale(parentSize, max - min);
                return new Rect(-pivotPoint.x * s.x, -pivotPoint.y * s.y, s.x, s.y);
            }
        }

        /// <summary>
        /// A null array, or one with fewer than four slots, throws here, while Unity logs an error
        /// and leaves the corners unset.
        /// </summary>
        public void GetWorldCorners(Vector3[] corners) {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }

        internal override void CopyFrom(Transform other) {
            base.CopyFrom(other);
            RectTransform r = other as RectTransform;
            if (r == null) return;
            min = r.min; max = r.max; pivotPoint = r.pivotPoint; size = r.size;
        }
    }
}
