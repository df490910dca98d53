/*
 * Shows a timed value-pack offer of one person, a hat and a tool in a dialog whose height is
 * tweened open and closed. SetData stores the offer and fills the price button. OnShowStart then
 * uses those fields to spawn a pooled character view for the person, scale it, fill the skill list
 * and the hat and tool texts, and start the UpdateTime countdown. The countdown hides the dialog
 * once the person stops reporting IsSealed. OnHideEnd stops the countdown and despawns the
 * character view, and OnBuyClick hands the named pack to onBuy and navigates back.
 */
namespace DriftwoodIsland
{
    using System.Collections;
    using DriftwoodIsland.Data;
    using DriftwoodIsland.Logic;
    using DG.Tweening;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class ValuePackThreeView : DialogView
    {
        [SerializeField]
        [Header("Value Pack Name")]
        private TextMeshProUGUI packNameText = null;
        [SerializeField]
        [Header("Buy Button")]
        private Button buyButton = null;
        [SerializeField]
        private Sprite buttonDiscountPrice = null;
        [SerializeField]
        private Sprite buttonFullPrice = null;
        [SerializeField]
        private TextMeshProUGUI buyButtonText = null;
        [SerializeField]
        private TextMeshProUGUI buyButtonOffText = null;
        [Header("Character")]
        [SerializeField]
        private TextMeshProUGUI personName = null;
        [SerializeField]
        private RectTransform characterContainer = null;
        [SerializeField]
        private RectTransform sizeReference = null;
        [SerializeField]
        private SkillListView skillListView = null;
        [Header("Hat")]
        [SerializeField]
        private TextMeshProUGUI hatNameText = null;
        [SerializeField]
        private TextMeshProUGUI hatDescriptionText = null;
        [Header("Tool")]
        [SerializeField]
        private TextMeshProUGUI toolNameText = null;
        [SerializeField]
        private TextMeshProUGUI toolDescriptionText = null;
        [Header("Time")]
        [SerializeField]
        private RectTransform ribbon = null;
        [SerializeField]
        private TextMeshProUGUI timeLeft = null;
        /// <summary>
        /// Exists only from OnShowStart until OnHideEnd, which returns it to the "views" pool and
        /// sets it back to null.
        /// </summary>
        private CharacterView characterView = null;
        private System.DateTime timeEnd;
        private Person person = null;
        private Forage hat = null;
        private Forage tool = null;

        /// <summary>
        /// Invoked by OnBuyClick with the pack whose name SetData stored.
        /// </summary>
        public ValuePackEvent onBuy = new ValuePackEvent();
        private string valuePackName;

        /// <summary>
        /// Must run before Show: OnShowStart and UpdateTime read the person, hat, tool and end time
        /// set here. A non-empty DISCOUNT shows its text, the ribbon and the discount sprite; null
        /// or empty hides both and uses the full-price sprite.
        /// </summary>
        public void SetData(string name, string BUNDLE_TEXT, string PRICE, Person PERSON, Forage HAT, Forage TOOL, System.DateTime TIME_END, string DISCOUNT = null)
        {
            this.valuePackName = name;
            this.timeEnd = TIME_END;
            this.person = PERSON;
            this.hat = HAT;
            this.tool = TOOL;
            
            bool discount = !string.IsNullOrEmpty(DISCOUNT);
            this.buyButtonText.text = PRICE;
            this.buyButtonOffText.text = discount ? DISCOUNT : string.Empty;
            this.ribbon.gameObject.SetActive(discount);
            this.buyButton.image.overrideSprite = discount ? this.buttonDiscountPrice : this.buttonFullPrice;
            this.buyButtonOffText.gameObject.SetActive(discount);

            // The title is the bundle text between two ornament sprites, each 5 units of space
            // away from it.
            this.packNameText.text = string.Format("<i><b><sprite name=popup_title_ornament_single></b></i><space=5>{0}<space=5><i><b><sprite name=popup_title_ornament_single></b></i>", BUNDLE_TEXT);
        }

        /// <summary>
        /// Reused on every yield: a minute between checks while at least an hour remains, a second
        /// below that.
        /// </summary>
        private WaitForSeconds _waitMin = new WaitForSeconds(60f);
        private WaitForSeconds _waitSec = new WaitForSeconds(1f);

        /// <summary>
        /// On each pass the remaining span is recomputed from Hourglass.ProjectedNow and only the
        /// largest whole unit is shown. 1h 2m left shows "1h" and waits a minute; 30m 5s shows
        /// "30m" and waits a second; 59.9s floors to 0 minutes and shows "59".
        /// </summary>
        private IEnumerator UpdateTime()
        {
            System.TimeSpan diff = System.TimeSpan.Zero;
            while ((diff = timeEnd - Hourglass.ProjectedNow) > System.TimeSpan.Zero)
            {
                // Checked before each update; when the person no longer reports IsSealed the
                // dialog begins hiding and the loop ends.
                if (!this.person.IsSealed())
                {
                    this.Hide();
                    break;
                }
                int hours = Mathf.FloorToInt((float)diff.TotalHours);
                int minutes = Mathf.FloorToInt((float)diff.TotalMinutes);
                int seconds = Mathf.FloorToInt((float)diff.TotalSeconds);

                if (hours > 0)
                {
                    this.timeLeft.SetText("{0}h", (float)hours);
                    yield return this._waitMin;
                }
                else if (minutes > 0)
                {
                    this.timeLeft.SetText("{0}m", (float)minutes);
                    yield return this._waitSec;
                }
                else if (seconds > 0)
                {
                    this.timeLeft.SetText("{0}", (float)seconds);
                    yield return this._waitSec;
                }
                else
                {
                    // Only hit with under a second left, such as 0.3s, where every floored unit is
                    // 0; the label is blanked and the countdown stops.
                    this.timeLeft.text = string.Empty;
                    break;
                }
            }
        }

        /// <summary>
        /// Relies on valuePackName from SetData to fetch the pack that was shown, then closes the
        /// dialog through navigation.
        /// </summary>
        public void OnBuyClick()
        {
            this.onBuy.Invoke(ValuePackManager.instance.GetValuePackByName(this.valuePackName));
            Game.Navigation.Back(this.gameObject);
        }

        /// <summary>
        /// Content is filled by OnShowStart before the 0 to 440 height tween begins; OnShowEnd
        /// fires when the half-second OutBack tween completes.
        /// </summary>
        public override void Show()
        {
            this.OnShowStart();
            RectTransform rt = this.transform as RectTransform;
            // Drops any unfinished tween on this rect, such as a hide in progress, without
            // completing it, so that hide's OnHideEnd never runs over the new show.
            DOTween.Kill(rt);
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, 0);
            rt.DOSizeDelta(new Vector2(rt.sizeDelta.x, 440f), 0.5f)
                .SetEase(Ease.OutBack)
                .OnComplete(this.OnShowEnd);
        }

        protected override void OnShowStart()
        {
            base.OnShowStart();
            if (this.person != null)
            {
                if (this.characterView == null)
                {
                    // Spawned once per show cycle and parented without keeping world position, so
                    // it sits in the container's local space.
                    this.characterView = PathologicalGames.PoolManager.Pools["views"].Spawn("CharacterView").GetComponent<CharacterView>();
                    this.characterView.transform.SetParent(this.characterContainer.transform, false);
                    this.characterView.Init();
                }
                this.characterView.Person = this.person;
                this.skillListView.Person = this.person;

                // With the view's own scale reset, its rect height is unscaled; the container
                // scale then makes the character half of sizeReference's height, e.g. 400 / 2 =
                // 200 over an 800-high view gives 0.25.
                characterView.transform.localScale = Vector3.one;
                float desiredHeight = this.sizeReference.rect.height * 0.5f;
                float currentHeight = ((RectTransform)this.characterView.transform).rect.height;
                float scale = desiredHeight / currentHeight;
                this.characterContainer.localScale = new Vector2(scale, scale);

                this.personName.text = string.Format("{0}\\n<font=\"title_10\"><size=10><color=#7C1B34FF>{1}</color></size></font>", this.person.DescriptionInfo.Title, this.person.DescriptionInfo.Description);
            }
            else
            {
                Debug.Log("Person is null");
            }
            // Hat and tool each fill their own two labels through DisplayUtil icon replacement; a
            // null item keeps whatever text its labels had and only logs.
            if (this.hat != null)
            {
                this.hatNameText.text = DisplayUtil.ReplaceWithIcons(this.hat.ItemAmount.Item.DescriptionInfo.Title);
                this.hatDescriptionText.text = DisplayUtil.ReplaceWithIcons(this.hat.ItemAmount.Item.DescriptionInfo.Description);
            }
            else
            {
                Debug.Log("Hat is null");
            }
            if (this.tool != null)
            {
                this.toolNameText.text = DisplayUtil.ReplaceWithIcons(this.tool.ItemAmount.Item.DescriptionInfo.Title);
                this.toolDescriptionText.text = DisplayUtil.ReplaceWithIcons(this.tool.ItemAmount.Item.DescriptionInfo.Description);
            }
            else
            {
                Debug.Log("Tool is null");
            }
            // Each show starts a fresh countdown, which lasts until OnHideEnd stops it.
            StartCoroutine(UpdateTime());
        }

        /// <summary>
        /// Tweens the height down to 0 over half a second with InBack; the coroutine and character
        /// view are cleaned up in OnHideEnd.
        /// </summary>
        public override void Hide()
        {
            this.OnHideStart();
            RectTransform rt = this.transform as RectTransform;
            rt.DOSizeDelta(new Vector2(rt.sizeDelta.x, 0f), 0.5f)
                .SetDelay(0f)
                .SetEase(Ease.InBack)
                .OnComplete(this.OnHideEnd);
        }

        protected override void OnHideEnd()
        {
            // Ends the countdown so it cannot trigger another Hide, then despawns and clears the
            // character view and nulls the field for the next show.
            StopAllCoroutines();
            if (this.characterView != null)
            {
                PathologicalGames.PoolManager.Pools["views"].Despawn(this.characterView.transform);
                this.characterView.Clear();
                this.characterView = null;
            }
            base.OnHideEnd();
        }
    }
}
