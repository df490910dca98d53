/*
 * Keeps the button visible and clickable only while the tutorial allows the shop, rechecking on
 * each tutorial update, and opens the shop on its Person items when clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[RequireComponent(typeof(CanvasGroup))]
public class ShopButton : UIBehaviour
{
    private CanvasGroup canvasGroup;

    protected override void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        DriftwoodIsland.Game.Tutorial.OnTutorialUpdate.AddListener(OnTutorialUpdate);
        // Applies the current tutorial state at once, since the event may not fire again.
        OnTutorialUpdate();
    }

    private void OnTutorialUpdate()
    {
        canvasGroup.interactable = DriftwoodIsland.Game.Instance.TutorialCanOpen("shop");
        canvasGroup.alpha = canvasGroup.interactable ? 1f : 0f;
    }

    public void OnClick()
    {
        DriftwoodIsland.Game.ShopView.Open(DriftwoodIsland.Data.ShopItemType.Person);
    }
}
