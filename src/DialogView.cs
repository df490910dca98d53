/*
 * A dialog that opens over the game. Show and Hide run OnShowStart/OnShowEnd and
 * OnHideStart/OnHideEnd (subclasses animate between them); an open dialog sits on GameNavigation,
 * and a back press, the shade or the back button pops it and closes it. A dialog starts closed.
 */
using DriftwoodIsland;
using UnityEngine;

public class DialogView : BasicView
{
    [SerializeField]
    protected DialogCanvas dialogCanvas;

    public bool useDialogCamera;
    public bool disableUICamera;

    protected RectTransform rectTransform;
    protected DialogState state = DialogState.CLOSED;

    protected override void Awake()
    {
        rectTransform = transform as RectTransform;
        Game.Navigation.onBack.AddListener(OnNavigation);
        state = DialogState.CLOSED;
        gameObject.SetActive(false);
    }

    protected override void OnDestroy()
    {
        Game.Navigation.onBack.RemoveListener(OnNavigation);
        Game.Navigation.Remove(gameObject);
    }

    public virtual void Show()
    {
        OnShowStart();
        OnShowEnd();
    }

    public virtual void Hide()
    {
        OnHideStart();
        OnHideEnd();
    }

    protected virtual void OnShowStart()
    {
        gameObject.SetActive(true);
        state = DialogState.OPEN;
        Game.Navigation.Add(gameObject);
        Game.Navigation.SetAnimating(gameObject, true);
    }

    protected virtual void OnShowEnd()
    {
        Game.Navigation.SetAnimating(gameObject, false);
    }

    protected virtual void OnHideStart()
    {
        state = DialogState.CLOSING;
        Game.Navigation.SetAnimating(gameObject, true);
    }

    protected virtual void OnHideEnd()
    {
        state = DialogState.CLOSED;
        Game.Navigation.Remove(gameObject);
        gameObject.SetActive(false);
    }

    protected virtual void OnShadeClick()
    {
        Game.Navigation.Back(gameObject);
    }

    protected virtual void OnBackButtonClick()
    {
        Game.Navigation.Back(gameObject);
    }

    protected virtual void OnNavigation(GameObject view)
    {
        if (view == gameObject && state == DialogState.OPEN)
        {
            Hide();
        }
    }
}
