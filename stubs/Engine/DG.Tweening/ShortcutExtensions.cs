// Stand-in for DOTween's shortcuts (ShortcutExtensions and the UI module): DOxxx tweens on a
// component's properties, with the component as the tween's target, and DOKill/DOComplete by target.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
    public static class ShortcutExtensions {
        private static T On<T>(this T t, object target) where T : Tween { t.target = target; return t; }

        /// <summary>
        /// The snapping argument is ignored in this stub, whereas in DOTween true rounds the
        /// tweened values to integers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
            return DOTween.To(() => target.position, v => target.position = v, endValue, duration).On(target);
        }
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
            return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration).On(target);
        }
        public static Tweener DOScale(this Transform target, float endValue, float duration) {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }
        public static Tweener DOScaleY(this Transform target, float endValue, float duration) {
            return DOTween.To(() => target.localScale.y, v => target.localScale = new Vector3(target.localScale.x, v, target.localScale.z), endValue, duration).On(target);
        }

        /// <summary>
        /// The same holds for each RectTransform and LayoutElement shortcut below that takes
        /// snapping.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) {
            return DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration).On(target);
        }
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) {
            return DOTween.To(() => target.anchoredPosition.x, v => target.anchoredPosition = new Vector2(v, target.anchoredPosition.y), endValue, duration).On(target);
        }
        public static Tweener DOAnchorMin(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) {
            return DOTween.To(() => target.anchorMin, v => target.anchorMin = v, endValue, duration).On(target);
        }
        public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) {
            return DOTween.To(() => target.anchorMax, v => target.anchorMax = v, endValue, duration).On(target);
        }
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) {
            return DOTween.To(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration).On(target);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration) {
            return DOTween.To(() => target.color.a, v => { Color c = target.color; c.a = v; target.color = c; }, endValue, duration).On(target);
        }
        public static Tweener DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration, bool snapping = false) {
            return DOTween.To(() => new Vector2(target.preferredWidth, target.preferredHeight),
                v => { target.preferredWidth = v.x; target.preferredHeight = v.y; }, endValue, duration).On(target);
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
        public static int DOComplete(this Component target, bool withCallbacks = false) { return DOTween.Complete(target, withCallbacks); }
    }
}
