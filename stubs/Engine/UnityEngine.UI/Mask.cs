// Stand-in for UnityEngine.UI.RectMask2D: nothing is drawn, so it clips nothing; it is a component
// that callers enable and disable.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class RectMask2D : UIBehaviour { }
}
