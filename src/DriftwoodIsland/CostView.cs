/*
 * Shows one price tag as an icon plus text, and changes the image and the text fields only when
 * the new tag differs from what is already shown.
 */
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    public class CostView : MonoBehaviour
    {
        [SerializeField]
        protected Image itemImage;
        [SerializeField]
        protected RectTransform container;
        [SerializeField]
        protected TextMeshProUGUI shadowText;
        [SerializeField]
        protected TextMeshProUGUI changeText;

        private ChoiceTemplate choiceTemplate;
        private ShopManager.PriceTag priceTag;

        public ChoiceTemplate ChoiceTemplate
        {
            set { choiceTemplate = value; }
        }

        public ShopManager.PriceTag PriceTag
        {
            get { return priceTag; }
            set
            {
                priceTag = value;

                if (itemImage.sprite != priceTag.icon)
                {
                    itemImage.sprite = priceTag.icon;
                    if (itemImage.sprite != null)
                    {
                        // The image takes the sprite's native pixel size, so a 32 by 48 sprite
                        // gives a sizeDelta of (32, 48).
                        itemImage.rectTransform.sizeDelta = new Vector2(itemImage.sprite.rect.width, itemImage.sprite.rect.height);
                    }
                }

                // The icon object is shown when a sprite is set and hidden when the sprite is
                // null, and SetActive is called only when that state actually changes.
                if (itemImage.sprite != null && !itemImage.gameObject.activeSelf)
                {
                    itemImage.gameObject.SetActive(true);
                }
                if (itemImage.sprite == null && itemImage.gameObject.activeSelf)
                {
                    itemImage.gameObject.SetActive(false);
                }

                if (changeText.text != priceTag.text)
                {
                    // The shadow copy gets the same string, so it mirrors changeText.
                    shadowText.text = changeText.text = priceTag.text;
                }
            }
        }
    }
}
