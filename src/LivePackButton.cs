/*
 * Drives a timed offer button: it sets the sprite, the localized bubble text and a countdown bar,
 * scales the button in and out with DOTween, and forwards clicks through onClick after a tutorial
 * check. Show and Hide first kill any tweens still running on the image and time transforms, so
 * calling one mid-animation replaces the other rather than stacking. The speech bubble stays at
 * zero scale until Show's tween has completed and the game reports ready; then Start builds an
 * endlessly looping pop-in, pop-out sequence. Within this class UpdateTime runs only from
 * SetTimer, so the countdown changes only when something calls it.
 */
using System;
using System.Collections;
using DG.Tweening;
using DriftwoodIsland.Logic;
using DriftwoodIsland.Data;
using UnityEngine;
using UnityEngine.UI;
using DriftwoodIsland;
using TMPro;
using System.Collections.Generic;

public class LivePackButton : MonoBehaviour
{
    
    [SerializeField]
    private Button button;

    
    [SerializeField]
    private Image image;

    
    [SerializeField]
    private RectTransform bubble;

    
    [SerializeField]
    private TextMeshProUGUI bubbleText;

    /// <summary>
    /// Kept so Refresh can resolve the same text again; null until SetBubbleText runs.
    /// </summary>
    private BannerTextData textData;

    public bool isShowing;

    
    [SerializeField]
    private RectTransform time;

    
    [SerializeField]
    private RectTransform timeBar;

    
    [SerializeField]
    private TextMeshProUGUI timeText;

    private TimeSpan timeDuration;

    private DateTime timeStart;

    /// <summary>
    /// Set by OnShowEnd; Start's coroutine waits on it before animating the bubble.
    /// </summary>
    private bool startBubble;

    private Sequence bubbleAnim;

    public LivePackEvent onClick = new LivePackEvent();

    private void Awake()
    {
        this.isShowing = true;
        this.startBubble = false;
        this.bubble.localScale = Vector3.zero;
    }

    public void SetImage(Sprite sprite)
    {
        this.image.sprite = sprite;
    }

    public void SetBubbleText(BannerTextData text)
    {
        this.textData = text;
        this.bubbleText.SetText(LivePackView.GetLocalization(this.textData));
    }

    public void SetTimer(double duration, DateTime startTime)
    {
        // The duration argument is read as minutes.
        this.timeDuration = TimeSpan.FromMinutes(duration);
        this.timeStart = startTime;
        this.UpdateTime();
    }

    public TimeSpan UpdateTime()
    {
        // Remaining time is the end (start plus duration) minus the projected current time; it
        // goes negative once the offer has expired.
        TimeSpan timeSpan = this.timeStart.Add(this.timeDuration) - Hourglass.ProjectedNow;
        // The bar's right anchor is the fraction left: with 60 minutes total and 15 remaining, 900
        // / 3600 = 0.25. After expiry the negative fraction clamps to 0.
        this.timeBar.anchorMax = new Vector2(Mathf.Clamp((float)(timeSpan.TotalSeconds / this.timeDuration.TotalSeconds), 0f, 1f), this.timeBar.anchorMax.y);
        this.timeText.text = DisplayUtil.ToString(timeSpan, false, true);
        return timeSpan;
    }

    private bool CheckWait()
    {
        return Game.IsReady && this.startBubble;
    }

    private IEnumerator Start()
    {
        // Waits until the game is ready and Show's tween has finished.
        yield return new WaitUntil(this.CheckWait);
        this.bubble.localScale = Vector3.zero;
        this.bubbleAnim = DOTween.Sequence();
        // One cycle: 5 s hidden, 1.3 s elastic grow, 4 s shown, 0.4 s shrink, about 10.7 s in all;
        // SetLoops(-1) repeats it forever.
        this.bubbleAnim.AppendInterval(5f);
        this.bubbleAnim.Append(this.bubble.DOScale(Vector3.one, 1.3f).SetEase(Ease.OutElastic));
        this.bubbleAnim.AppendInterval(4f);
        this.bubbleAnim.Append(this.bubble.DOScale(Vector3.zero, 0.4f).SetEase(Ease.InBack));
        this.bubbleAnim.SetLoops(-1);
        this.bubbleAnim.Play();
        yield break;
    }

    public void OnClick()
    {
        // If the tutorial blocks the "buyer_pack" action, the click is dropped with no sound and
        // no event.
        if (!Game.Instance.TutorialCanOpen("buyer_pack"))
        {
            return;
        }
        AudioController.Play("button_click");
        this.onClick.Invoke();
    }

    public void Hide()
    {
        this.isShowing = false;
        RectTransform imageTransform = this.image.transform as RectTransform;
        RectTransform timeTransform = this.time.transform as RectTransform;
        // Kills tweens from a previous Show, so its completion cannot set startBubble after the
        // hide has begun.
        imageTransform.DOKill(false);
        timeTransform.DOKill(false);
        imageTransform.localScale = Vector3.one;
        timeTransform.localScale = Vector3.one;
        imageTransform.DOScale(new Vector3(0f, 0f, 0f), 0.2f).SetEase(Ease.OutSine).SetDelay(0.3f);
        // The image shrinks on all axes, while the timer collapses only horizontally. Both tweens
        // share a duration and delay, so OnHideEnd, hooked to the timer, fires when both finish.
        timeTransform.DOScale(new Vector3(0f, 1f, 1f), 0.2f).SetEase(Ease.OutSine).SetDelay(0.3f).OnComplete(this.OnHideEnd);
    }

    public void OnHideEnd()
    {
        gameObject.SetActive(false);
        // Scales return to full after deactivation, so the object is full size if it is activated
        // without Show.
        this.image.transform.localScale = Vector3.one;
        this.time.transform.localScale = Vector3.one;
    }

    public void Show()
    {
        this.isShowing = true;
        RectTransform imageTransform = this.image.transform as RectTransform;
        RectTransform timeTransform = this.time.transform as RectTransform;
        // Killing pending Hide tweens here keeps their OnHideEnd from deactivating the button
        // after it reappears.
        imageTransform.DOKill(false);
        timeTransform.DOKill(false);
        // Reactivates the object that OnHideEnd switched off before the tweens start.
        gameObject.SetActive(true);
        imageTransform.localScale = Vector3.zero;
        timeTransform.localScale = new Vector3(0f, 1f, 1f);
        imageTransform.DOScale(new Vector3(1f, 1f, 1f), 1.2f).SetEase(Ease.OutElastic).SetDelay(0.3f);
        timeTransform.DOScale(new Vector3(1f, 1f, 1f), 1.2f).SetEase(Ease.OutElastic).SetDelay(0.3f).OnComplete(this.OnShowEnd);
    }

    private void OnShowEnd()
    {
        this.startBubble = true;
    }

    public void Refresh()
    {
        this.bubbleText.SetText(LivePackView.GetLocalization(this.textData));
    }
}
