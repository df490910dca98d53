/*
 * Eases a shown value towards the value it is given: setting Change starts the move, and every
 * step updates Current, Max and progress (0..1 between min and max) and calls onUpdate.
 */
using System;
using DriftwoodIsland.Data;
using UnityEngine;

namespace DriftwoodIsland
{
    public class StatAnimator : MonoBehaviour
    {
        [SerializeField]
        private float duration = 0.4f;

        public Action onUpdate;

        public float Current { get; private set; }
        public float Max { get; private set; }
        public float progress { get; private set; }

        private Change from;
        private Change to;
        private float time;
        private bool started;

        public Change Change
        {
            get { return to; }
            set
            {
                // The first value and values given while hidden are shown at once.
                if (started && isActiveAndEnabled)
                {
                    Set(Shown(), value, 0f);
                }
                else
                {
                    Set(value, value, duration);
                }
            }
        }

        // Shows start at once, then eases to end.
        public void Set(Change start, Change end)
        {
            Set(start, end, 0f);
        }

        private void Set(Change start, Change end, float elapsed)
        {
            started = true;
            from = start;
            to = end;
            time = elapsed;
            Step();
        }

        private Change Shown()
        {
            return new Change() { min = to.min, current = Current, max = Max };
        }

        private void Update()
        {
            if (time < duration)
            {
                time += Time.deltaTime;
                Step();
            }
        }

        private void Step()
        {
            float t = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
            Current = Mathf.Lerp(from.current, to.current, t);
            Max = Mathf.Lerp(from.max, to.max, t);
            float range = Max - to.min;
            progress = range > 0f ? Mathf.Clamp01((Current - to.min) / range) : 0f;
            if (onUpdate != null)
            {
                onUpdate();
            }
        }
    }
}
