// Stand-in for UnityEngine.UI's layout components (LayoutGroup and its horizontal, vertical and
// grid kinds, LayoutElement, LayoutRebuilder). Layout does nothing here; the
// components hold the settings that callers read and write.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class LayoutGroup : UIBehaviour {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }
    }

    public class HorizontalOrVerticalLayoutGroup : LayoutGroup { }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup {
        /// <summary>
        /// Unity's enum also has FixedColumnCount ahead of FixedRowCount, so FixedRowCount is 1
        /// here but 2 in Unity, and a fixed column count cannot be asked for.
        /// </summary>
        public enum Constraint { Flexible, FixedRowCount }

        [SerializeField] private int m_ConstraintCount = 2;

        public Constraint constraint { get; set; }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }
    }

    public class LayoutElement : UIBehaviour {
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    public static class LayoutRebuilder {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
