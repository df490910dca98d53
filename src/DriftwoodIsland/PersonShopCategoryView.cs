/*
 * Shop category for people: GetContainer puts Essence items into essenceContainer and every other
 * item type into peopleContainer.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PathologicalGames;

namespace DriftwoodIsland {
	public class PersonShopCategoryView : ShopCategoryView {
		public RectTransform valuePackContainer;
		public RectTransform rehabContainer;
		public RectTransform essenceContainer;
		public RectTransform peopleContainer;
		public RectTransform toyContainer;

		public override RectTransform GetContainer(Data.ShopItemType type) {
			return type == Data.ShopItemType.Essence ? essenceContainer : peopleContainer;
		}
	}
}
