/*
 * A "new" badge on a view or a dial handle: its kind, the side it sits on, its padding and offset,
 * and whether it bounces.
 */
using UnityEngine;

namespace DriftwoodIsland
{
    public class Tag : MonoBehaviour
    {
        public TagType Type;
        public GroupOrientation Orientation;
        public bool Animate;
        public Vector2 Padding;
        public Vector2 Offset;

        // What the badge marks (a view, or null for the handle).
        public object Key { get; set; }

        public void SetPadding(float horizontal, float vertical)
        {
            Padding = new Vector2(horizontal, vertical);
        }

        public void SetOffset(Vector2 offset)
        {
            Offset = offset;
        }
    }
}
