/*
 * MonoBehaviour base exposing its transform as RectTransform, null on a plain Transform.
 */
using UnityEngine;

namespace TinkerIsland.Game.Utils
{
    public class BaseBehaviour : MonoBehaviour
    {
        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }
}
