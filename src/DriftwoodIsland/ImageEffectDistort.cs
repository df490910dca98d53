/*
 * The camera's "blob" effect: a ripple that spreads from a screen point for a short time when an
 * island is focused or tapped.
 */
using UnityEngine;

namespace DriftwoodIsland
{
    public class ImageEffectDistort : MonoBehaviour
    {
        [SerializeField]
        private float duration = 0.5f;

        public Vector2 Center { get; private set; }
        public float Strength { get; private set; }
        public float Progress { get; private set; } = 1f;

        public bool IsPlaying { get { return Progress < 1f; } }

        public void StartIt(Vector2 screenPosition, float strength = 1f)
        {
            Center = screenPosition;
            Strength = strength;
            Progress = 0f;
        }

        private void Update()
        {
            if (IsPlaying)
            {
                Progress = duration > 0f ? Mathf.Min(1f, Progress + Time.deltaTime / duration) : 1f;
            }
        }
    }
}
