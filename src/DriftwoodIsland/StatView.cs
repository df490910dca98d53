/*
 * A value shown as text and a bar: statText holds the text and fullImage the bar, whose width is
 * the progress. showCurrent, showMax and showSign say how subclasses format the value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    public class StatView : BasicView
    {
        [SerializeField]
        protected Image fullImage;

        [SerializeField]
        protected TextMeshProUGUI statText;

        [SerializeField]
        protected bool showCurrent = true;

        [SerializeField]
        protected bool showMax = false;

        [SerializeField]
        protected bool showSign = false;

        protected FontReplace fontReplace;

        protected override void Awake()
        {
            if (statText != null)
            {
                fontReplace = statText.GetComponent<FontReplace>();
            }
        }

        public override void Clear()
        {
            if (statText != null)
            {
                statText.text = string.Empty;
            }
        }

        protected void SetBarProgress(Image bar, float progress)
        {
            if (bar == null)
            {
                return;
            }
            RectTransform rect = bar.rectTransform;
            rect.anchorMax = new Vector2(Mathf.Clamp01(progress), rect.anchorMax.y);
        }
    }
}
