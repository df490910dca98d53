/*
 * Keeps a reminder graphic and its button hidden and disabled while the tutorial is running or its
 * data is missing, and a coroutine turns them back on once the tutorial has ended and no save is
 * in progress. After that, ShowReminder and HideReminder fade the graphic, and MoveDown and MoveUp
 * set a flag that keeps it hidden. Each public method returns early while the tutorial is enabled.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CampViewReminderController : MonoBehaviour
{
    [SerializeField]
    private RectTransform rectTransform;
    [SerializeField]
    private Graphic graphic;

    [SerializeField]
    private Button button;

    /// <summary>
    /// Set by MoveDown and cleared by MoveUp; while true, ShowReminder returns early, so the
    /// graphic stays faded out.
    /// </summary>
    private bool down;

    private void Start()
    {
        if (DriftwoodIsland.Data.Collection.Tutorial == null || DriftwoodIsland.Data.Collection.Tutorial.Enabled)
        {
            graphic.enabled = false;
            button.interactable = false;

            // This only starts when the graphic was hidden here; if the tutorial has already ended
            // at Start, the graphic and button keep their scene state.
            StartCoroutine(EnableAfterTutorial());
        }
    }

    private bool IsTutorialEnd()
    {
        return !DriftwoodIsland.Game.IsSaving && DriftwoodIsland.Data.Collection.Tutorial != null && !DriftwoodIsland.Data.Collection.Tutorial.Enabled;
    }

    private IEnumerator EnableAfterTutorial()
    {
        // WaitUntil checks IsTutorialEnd once per frame, so enabling also waits for any save to
        // finish.
        yield return new WaitUntil(IsTutorialEnd);

        graphic.enabled = true;
        button.interactable = true;

        yield return null;
    }

    public void ShowReminder()
    {
        if (DriftwoodIsland.Data.Collection.Tutorial.Enabled)
        {
            return;
        }

        if (down)
        {
            return;
        }

        // Killing running tweens first stops an earlier fade-out from fighting this 0.3 second
        // fade-in.
        graphic.DOKill();
        graphic.DOFade(1, 0.3f);
    }

    public void HideReminder()
    {
        if (DriftwoodIsland.Data.Collection.Tutorial.Enabled)
        {
            return;
        }

        graphic.DOKill();
        graphic.DOFade(0, 0.3f);
    }

    public void MoveDown()
    {
        if (DriftwoodIsland.Data.Collection.Tutorial.Enabled)
        {
            return;
        }

        down = true;
        HideReminder();
    }

    public void MoveUp()
    {
        if (DriftwoodIsland.Data.Collection.Tutorial.Enabled)
        {
            return;
        }

        down = false;
        ShowReminder();
    }
}
