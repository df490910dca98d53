// Stand-in for UnityEngine.UI.Mask and RectMask2D: nothing is drawn, so they clip nothing; they
// are components that callers enable and disable.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class Mask : UIBehaviour {
        public bool showMaskGraphic { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class RectMask2D : UIBehaviour {
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }
}
