/*
 * Shop cell that shows how many of an object a purchase grants, as "Nx", and that object's icon
 * drawn at twice the sprite's pixel size, e.g. 32x16 becomes 64x32.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace DriftwoodIsland {
	public class PartShopItemView : ShopItemView<Data.ShopItem> {
		[SerializeField]
		protected TextMeshProUGUI priceText;
		[SerializeField]
		protected Image icon;

		public override void Refresh() {
			base.Refresh();
			priceText.text = costGain.gainValue + "x";
			Data.Base part = Data.Collection.GetObject<Data.Base>(costGain.gainId);
			icon.sprite = Data.Collection.GetIcon(part, Data.Collection.IconType.Id);
			icon.rectTransform.sizeDelta = new Vector2( icon.sprite.rect.width*2f, icon.sprite.rect.height*2f );
		}
	}
}
