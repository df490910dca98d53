/*
 * Drives a timed offer button that stays hidden until the game reports ready, then shows or hides
 * its button, timer and speech bubble from a ValuePackButtonData and fills the remaining-time bar
 * and label. Start builds an endlessly repeating pop-in bubble animation and applies the
 * serialized data, and OnData can be called again later with fresh data. A click passes the
 * tutorial gate, plays a sound and raises onClick with the pack's name.
 */
using System.Collections;
using DG.Tweening;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DriftwoodIsland.Logic;


public class BuyerPackButton : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private RectTransform bubble;
    [SerializeField] private TextMeshProUGUI bubbleText;

    [SerializeField] private RectTransform time;
    [SerializeField] private RectTransform timeBar;
    [SerializeField] private TextMeshProUGUI timeText;
    
    [SerializeField] private ValuePackButtonData data;

    public ValuePackEvent onClick = new ValuePackEvent();
    private System.TimeSpan timeDuration;
    private System.DateTime timeEnd;
    private Sequence bubbleAnim;

    public void OnData(ValuePackButtonData buttonData)
    {
        data = buttonData;
        this.timeDuration = data.duration; 
        this.timeEnd = data.end;
        if (button.gameObject.activeSelf != data.isDisplayed)
        {
            button.gameObject.SetActive(data.isDisplayed);    
        }
        if (time.gameObject.activeSelf != data.isDisplayed)
        {
            time.gameObject.SetActive(data.isDisplayed);
        }
        if (bubble.gameObject.activeSelf != data.isDisplayed)
        {
           bubble.gameObject.SetActive(data.isDisplayed);
        }

        if (!buttonData.isDisplayed)
        {
            return;
        }

        // Past the end time the widgets stay visible but keep their previous text and bar.
        if (Hourglass.ProjectedNow > this.timeEnd)
        {
            return;
        }

        bubbleText.text = data.bubbleText;
        System.TimeSpan timeLeft = this.timeEnd - Hourglass.ProjectedNow;
        // Bar width is the fraction of the duration still left, e.g. 6 h left of a 24 h duration
        // gives anchorMax.x 0.25; the clamp keeps it within the frame.
        timeBar.anchorMax = new Vector2(Mathf.Clamp((float)(timeLeft.TotalSeconds / this.timeDuration.TotalSeconds), 0, 1), timeBar.anchorMax.y);
        timeText.text = DisplayUtil.ToString(timeLeft, noDay: false, noHours: true);
    }
    
    private bool CheckWait()
    {
        return Game.IsReady;
    }
    void Awake()
    {
        // Hidden from the first frame so nothing flashes before Start has waited for the game.
        button.gameObject.SetActive(false);
        time.gameObject.SetActive(false);
        bubble.gameObject.SetActive(false);
    }

    IEnumerator Start()
    {
        yield return new WaitUntil(CheckWait);
        button.gameObject.SetActive(false);
        time.gameObject.SetActive(false);
        bubble.gameObject.SetActive(false);
        bubble.localScale = Vector3.zero;
        bubbleAnim = DOTween.Sequence();
        // One cycle is 5 s hidden, 1.3 s elastic grow, 4 s shown and 0.4 s shrink, about 10.7 s,
        // repeated without end by SetLoops(-1).
        bubbleAnim.AppendInterval(5);
        bubbleAnim.Append(bubble.DOScale(Vector3.one, 1.3f).SetEase(Ease.OutElastic));
        bubbleAnim.AppendInterval(4);
        bubbleAnim.Append(bubble.DOScale(Vector3.zero, 0.4f).SetEase(Ease.InBack));
        bubbleAnim.SetLoops(-1);
        bubbleAnim.Play();
        OnData(this.data);
    }

    public void OnClick()
    {
        if (!Game.Instance.TutorialCanOpen("buyer_pack"))
        {
            return;
        }
        AudioController.Play("button_click");
        onClick.Invoke(data.name);

    }
}
