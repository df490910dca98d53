/*
 * Declares a gem shop category with no members beyond ShopCategoryView.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PathologicalGames;

namespace DriftwoodIsland {
	public class GemShopCategoryView : ShopCategoryView {
	}
}
