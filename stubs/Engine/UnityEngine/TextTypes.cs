// Stand-ins for the UnityEngine text and layout values the UI widgets hold: TextAnchor and RectOffset.
using System;

namespace UnityEngine {
    public enum TextAnchor { UpperLeft = 0, MiddleLeft = 3 }

    [Serializable]
    public class RectOffset {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }
}
