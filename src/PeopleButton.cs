/*
 * Button that opens the shop on its Person category. It stays hidden and non-interactive until the
 * tutorial allows "people", and rechecks whenever the tutorial updates. The static instance points
 * at the last button to run Awake.
 */
using DriftwoodIsland;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class PeopleButton : UIBehaviour {
    private CanvasGroup canvasGroup;
    public static PeopleButton instance;
    public RectTransform rectTransform;
    public RectTransform AnimationTarget;

    protected override void Awake() {
        base.Awake();
        instance = this;
    }

    protected override void Start() {
        canvasGroup = GetComponent<CanvasGroup>();
        Game.Tutorial.OnTutorialUpdate.AddListener(OnTutorialUpdate);
        OnTutorialUpdate();
    }

    private void OnTutorialUpdate() {
        canvasGroup.interactable = Game.Instance.TutorialCanOpen("people");
        canvasGroup.alpha = canvasGroup.interactable ? 1 : 0;
    }

    public void OnClick() {
        Game.ShopView.Open(DriftwoodIsland.Data.ShopItemType.Person);
    }
}
