// Stand-in for DOTween's Ease enum and its easing curves (the standard Penner equations).
using System;

namespace DG.Tweening {
    public enum Ease {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        /// <summary>
        /// The real enum also has Flash, InFlash, OutFlash, InOutFlash and internal members, which
        /// this stub lacks.
        /// </summary>
        InBounce, OutBounce, InOutBounce
    }

    internal static class EaseCurve {
        // Eases come in threes (In, Out, InOut) of one curve: Out and InOut are built from In.
        internal static float Evaluate(Ease ease, float t, float overshoot) {
            if (ease == Ease.Unset) ease = DOTween.defaultEaseType;
            if (ease <= Ease.Linear || t <= 0f || t >= 1f) return t <= 0f ? 0f : t >= 1f ? 1f : t;
            int k = ease - Ease.InSine, family = k / 3;
            switch (k % 3) {
                case 0: return In(family, t, overshoot);
                case 1: return 1f - In(family, 1f - t, overshoot);
                // InOutBack here uses the plain overshoot, whereas the real DOTween scales it by
                // 1.525 for that ease.
                default: return t < 0.5f ? In(family, 2f * t, overshoot) / 2f : 1f - In(family, 2f - 2f * t, overshoot) / 2f;
            }
        }

        private static float In(int family, float t, float s) {
            switch (family) {
                case 0: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case 1: case 2: case 3: case 4: return (float)Math.Pow(t, family + 1);
                case 5: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
                case 6: return 1f - (float)Math.Sqrt(1 - t * t);
                case 7: return t <= 0f || t >= 1f ? t : -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((10 * t - 10.75) * 2 * Math.PI / 3));
                case 8: return (s + 1f) * t * t * t - s * t * t;
                default: return 1f - OutBounce(1f - t);
            }
        }

        private static float OutBounce(float t) {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
