// Stand-ins for UnityEngine.GL, Graphics and RectTransformUtility: drawing does nothing; screen and
// rectangle conversions use the orthographic mapping of Camera (or screen pixels without a camera).
namespace UnityEngine {
    public static class GL {
        public const int TRIANGLES = 4;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public static class Graphics {
        public static void DrawTexture(Rect screenRect, Texture texture) { }
    }

    public static class RectTransformUtility {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) {
            return cam != null ? (Vector2)cam.WorldToScreenPoint(worldPoint) : (Vector2)worldPoint;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint;
            world.z = rect.position.z;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        // The bounds of child's rectangles and its descendants', in root's local space.
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child) {
            Vector3[] corners = new Vector3[4];
            Bounds b = new Bounds();
            bool first = true;
            foreach (RectTransform r in child.GetComponentsInChildren<RectTransform>(false)) {
                r.GetWorldCorners(corners);
                foreach (Vector3 c in corners) {
                    Vector3 p = root.InverseTransformPoint(c);
                    if (first) { b = new Bounds(p, Vector3.zero); first = false; } else b.Encapsulate(p);
                }
            }
            return b;
        }
    }
}
