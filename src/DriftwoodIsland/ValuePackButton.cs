using System.Collections.Generic;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    /// <summary>
    /// The offers button: shows the icons of the current offers in turn and a badge with the
    /// number of offers not yet seen, and the time left of the current pack's discount.
    /// </summary>
    public class ValuePackButton : MonoBehaviour
    {
        [SerializeField]
        private Button button;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private RectTransform badge;
        [SerializeField]
        private TextMeshProUGUI badgeText;
        [SerializeField]
        private TextMeshProUGUI timeText;

        public UnityEvent onClick = new UnityEvent();

        private int iconIndex;

        private void Awake()
        {
            button.onClick.AddListener(OnClick);
        }

        public void OnClick()
        {
            if (!Game.Instance.TutorialCanOpen("buyer_pack"))
            {
                return;
            }
            AudioController.Play("button_click");
            onClick.Invoke();
        }

        public void UpdateContent(List<Sprite> icons, int count)
        {
            icons = icons.FindAll(x => x != null);
            if (icons.Count > 0)
            {
                iconIndex = (iconIndex + 1) % icons.Count;
                icon.sprite = icons[iconIndex];
            }
            badge.gameObject.SetActive(count > 0);
            badgeText.text = count.ToString();
        }

        public void UpdateTime(ValuePackData standard)
        {
            timeText.text = standard != null && standard.settings.isDiscounted && !standard.IsBought ? DisplayUtil.ToString(standard.settings.end - Hourglass.ProjectedNow) : string.Empty;
        }
    }
}
