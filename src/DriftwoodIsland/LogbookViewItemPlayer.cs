/*
 * Animates a player entry in the logbook: SetData fills in the text and scales its font, and
 * ShowAnimate slides the icon in from the right while tweening the layout padding from pushed
 * off-view back to its resting value, then calls OnShow.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    public class LogbookViewItemPlayer : LogbookViewItem
    {
        [SerializeField] LayoutGroup layout;
        [SerializeField] RectTransform icon;
        [SerializeField] TextMeshProUGUI text;
        public override void SetData(LogbookView VIEW, LogbookData DATA)
        {
            base.SetData(VIEW, DATA);

            text.fontSize = 8f * Game.viewScaleCorrection;
            text.text = data.text;
        }

        protected override void ShowAnimate()
        {

            var speed = 0.4f;
            var delay = 0.15f;
            icon.anchoredPosition = new UnityEngine.Vector2(50f, icon.anchoredPosition.y);
            icon.DOAnchorPos(new UnityEngine.Vector2(0f, icon.anchoredPosition.y), speed * 0.6f).SetDelay(delay).SetEase(Ease.OutBack);


            // View width rounded up plus one; e.g. a 300.2-wide view gives 302, so padding starts
            // at left -264 and right 302, shifting the content a full view-width across.
            var maxWidth = Mathf.CeilToInt(((RectTransform)view.transform).rect.width)+1;
            layout.padding = new RectOffset(-maxWidth + 38, maxWidth, 0, 0);

            showTween = DOTween.To(() =>
            {
                return layout.padding;
            }, R =>
            {
                layout.padding = R;
            }, new RectOffset(0, 38, 0, 0), speed).SetDelay(delay).SetEase(Ease.OutBack).OnComplete(OnShow);
        }

        public override void Destroy()
        {
            if (icon != null)
            {
                icon.DOKill(false);
            }
            base.Destroy();
        }
    }
}
