using UnityEngine;

namespace DriftwoodIsland.Data
{
    /// <summary>
    /// An unlimited amount never fills nor runs out and keeps its value; Overflow and Underflow let
    /// the raw value pass Max and Min. Sequence counts the changes (times used). IsEmpty() as a
    /// method is AmountExtension.IsEmpty, as the property takes the name here.
    /// </summary>
    public partial class Amount
    {
        public bool IsEmpty
        {
            get { return !Unlimited && (Current < Min || Mathf.Approximately(Current, Min)); }
        }

        public bool IsFull()
        {
            return !Unlimited && (Current > Max || Mathf.Approximately(Current, Max));
        }

        /// <summary>
        /// Where Current stands between Min and Max, 0 to 1.
        /// </summary>
        public float Progress()
        {
            float range = Max - Min;
            return range > 0 ? (Current - Min) / range : 0;
        }

        public Change ToParticle()
        {
            return new Change { current = Current, max = Max, min = Min };
        }

        /// <summary>
        /// Applies the change within the limits and returns what it moved, seen from the other side
        /// (taking 3 out returns +3), so a caller can hand it on as a gain.
        /// </summary>
        public Change Change(Change change)
        {
            Change before = ToParticle();

            min += change.min;
            max += change.max;

            if (!Unlimited)
            {
                float target = current + change.current;

                if (!Overflow && target > max)
                {
                    target = max;
                }

                if (!Underflow && target < min)
                {
                    target = min;
                }

                current = target;
            }

            Sequence++;

            return new Change
            {
                current = before.current - Current,
                max = before.max - Max,
                min = before.min - Min
            };
        }

        /// <summary>
        /// A modifier's values plus its percentages of this amount.
        /// </summary>
        public Change Change(Modifier modifier)
        {
            Change change = modifier.Add();
            change.current += modifier.PercentCurrent * Current;
            change.max += modifier.PercentMax * Max;
            return Change(change);
        }
    }
}
