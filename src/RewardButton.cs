/*
 * Offers a rewarded video that grants gems. Awake keeps the object inactive until the game reports
 * ready. Start hides the button, builds a looping bubble animation and starts a polling coroutine
 * that shows or hides the button based on ad availability and RewardData's CanShowAd. A click
 * stops polling and plays the video, and the video callback shows the reward on success and
 * restarts polling either way. Tutorial state controls visibility through the CanvasGroup alpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using PathologicalGames;
using UnityEngine.EventSystems;
using DriftwoodIsland.Data;

[RequireComponent(typeof(CanvasGroup))]
public class RewardButton : UIBehaviour {
    [SerializeField] private Button button;
    [SerializeField] private RectTransform bubble;
    [SerializeField] private DriftwoodIsland.RewardView rewardView;
    [Header("Flavor Gems")]
    [SerializeField] private Sprite spriteGems;
    [SerializeField] private Image iconGems;
    [Header("Flavor Socks")]
    [SerializeField] private Sprite spriteSocks;
    [SerializeField] private Image iconSocks;
    Sequence bubbleAnim;

    private CanvasGroup canvasGroup;
    /// <summary>
    /// Cached so each polling cycle reuses the same 15-second wait instead of allocating a new one.
    /// </summary>
    private WaitForSeconds _wait = new WaitForSeconds(15);
    private RewardData rewardData;

    protected override void Awake()
    {
        base.Awake();
        // Deactivating here also postpones Start, and with it polling, until OnGameChanged enables
        // the object; if the game is already ready, no listener is added.
        if (!DriftwoodIsland.Game.IsReady)
        {
            gameObject.SetActive(false);
            DriftwoodIsland.Game.OnGameChanged.AddListener(OnGameChanged);
        }
        rewardData = new RewardData();
    }

    protected override void Start() {
        base.Start();
        button.gameObject.SetActive(false);
        bubble.gameObject.SetActive(false);
        StartCoroutine(CheckVideo());
        bubble.localScale = Vector3.zero;
        // One loop lasts 5 + 1.3 + 4 + 0.4 = 10.7 seconds: wait, pop in with an elastic ease,
        // hold, then shrink away; SetLoops(-1) repeats it indefinitely.
        bubbleAnim = DOTween.Sequence();
        bubbleAnim.AppendInterval(5);
        bubbleAnim.Append(bubble.DOScale(Vector3.one, 1.3f).SetEase(Ease.OutElastic));
        bubbleAnim.AppendInterval(4);
        bubbleAnim.Append(bubble.DOScale(Vector3.zero, 0.4f).SetEase(Ease.InBack));
        bubbleAnim.SetLoops(-1);
        
        canvasGroup = GetComponent<CanvasGroup>();
        DriftwoodIsland.Game.Tutorial.OnTutorialUpdate.AddListener(OnTutorialUpdate);
        // Called directly so the alpha is correct before the first tutorial event arrives.
        OnTutorialUpdate();
        
        GlobalSettings.OnUpdate.AddListener(OnSettingsUpdate);

    }
    
    private void OnSettingsUpdate()
    {
        rewardData.UpdateSettings();
    }
    
    protected override void OnDestroy()
    {
        GlobalSettings.OnUpdate.RemoveListener(OnSettingsUpdate);
        DriftwoodIsland.Game.OnGameChanged.RemoveListener(OnGameChanged);
        DriftwoodIsland.Game.Tutorial.OnTutorialUpdate.RemoveListener(OnTutorialUpdate);
        bubbleAnim.Kill();
    }

    // shown once the game is ready
    private void OnGameChanged(bool isReady)
    {
        gameObject.SetActive(isReady);
    }

    private bool CheckLiveEventManagerReady()
    {
        return DriftwoodIsland.LiveEventManager.instance != null && DriftwoodIsland.LiveEventManager.instance.IsReady;
    }

    private void ShowButton() {
        button.gameObject.SetActive(true);
        bubble.gameObject.SetActive(true);

        // Killing the bubble's tweens and rewinding restarts the pop animation from scale zero
        // each time the button reappears.
        bubble.DOKill();
        bubbleAnim.Rewind(true);
        bubbleAnim.Play();
    }

    private void HideButton() {
        button.gameObject.SetActive(false);
        bubble.gameObject.SetActive(false);

        bubble.DOKill();
        // Rewinding without Play leaves the sequence paused at its start, with the bubble at scale
        // zero.
        bubbleAnim.Rewind(true);
    }

    private void ShowReward() {
        rewardView.Show();
        // The reward shown is one gem item, looked up by its collection id.
        rewardView.AddReward(Collection.GetObject("resource_gem") as DriftwoodIsland.Data.Item, 1);
        rewardView.UpdateView(rewardData);
    }
    
    public void SetLiveEvent(LiveEventTrigger liveEvent) {
    }

    private IEnumerator CheckVideo() {
        // Polling does not begin until LiveEventManager exists and reports ready.
        yield return new WaitUntil(CheckLiveEventManagerReady);
        while (true)
        {
            if (!rewardData.IsInitialized)
            {
                rewardData.Init();
            }
            // TryToReset runs every cycle before CanShowAd is read.
            rewardData.TryToReset();
            if (AdsManager.instance != null && AdsManager.instance.IsVideoAvailable && rewardData.CanShowAd)
            {
                ShowButton();
            }
            else
            {
                HideButton();
            }
            // Together with the cached wait, checks are 1 + 15 = 16 seconds apart.
            yield return new WaitForSeconds(1);
            yield return _wait;
        }
    }

    private void OnTutorialUpdate() {
        // Alpha 0 hides the button while the tutorial blocks the reward, and OnClick checks the
        // same condition, so a hidden button does nothing.
        canvasGroup.alpha = DriftwoodIsland.Game.Instance.TutorialCanOpen("reward") ? 1f : 0f;
    }

    public void OnClick() {
        if (!DriftwoodIsland.Game.Instance.TutorialCanOpen("reward")) {
            return;
        }

        if (AdsManager.instance != null && AdsManager.instance.IsVideoAvailable && rewardData.CanShowAd) {
            AudioController.Play("button_click");
            HideButton();
            if (AdsManager.instance == null || !AdsManager.instance.IsVideoAvailable) {
                return;
            }

            rewardData.TryToReset();
            rewardData.NextDelay();
            // Stops the polling coroutine so it cannot re-show the button during the video;
            // OnVideoReward starts it again.
            StopAllCoroutines();
            AdsManager.instance.ShowVideo("FedUp", "Video4Gems", OnVideoReward);
        }
        else
        {
            HideButton();
        }
    }

    private void OnVideoReward(bool success) {
        if (success) {
            HideButton();
            ShowReward();
        }
        // Polling resumes whether or not the video succeeded.
        StartCoroutine(CheckVideo());
    }
}
