/*
 * Shows a timed value-pack offer built from a labor entry and two items, labelled wig and weapon,
 * in a dialog that tweens its height open and shut. SetData stores the offer and fills the price
 * button. OnShowStart, run by Show, reads the stored fields: it maps the labor id to a Person,
 * shows it in a pooled character view and skill list, and fills the item texts. OnShowStart also
 * starts UpdateTime, a countdown that hides the dialog once the labor stops reporting IsSealed.
 * OnHideEnd stops that countdown and returns the view to the pool, while OnBuyClick raises onBuy
 * and navigates back.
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

    public class ValuePackSixView : DialogView
    {
        [SerializeField]
        [Header("Value Pack Name")]
        private TextMeshProUGUI packNameText = null;
        [Header("Buy Button")]
        [SerializeField]
        private Button buyButton = null;
        [SerializeField]
        private Sprite buttonDiscountPrice = null;
        [SerializeField]
        private Sprite buttonFullPrice = null;
        [SerializeField]
        private TextMeshProUGUI buyButtonText = null;
        [SerializeField]
        private TextMeshProUGUI buyButtonOffText = null;
        [SerializeField]
        [Header("Character")]
        private TextMeshProUGUI personName = null;
        [SerializeField]
        private RectTransform characterContainer = null;
        [SerializeField]
        private RectTransform sizeReference = null;
        [SerializeField]
        private SkillListView skillListView = null;
        [Header("Wig")]
        [SerializeField]
        private TextMeshProUGUI toolOneNameText = null;
        [SerializeField]
        private TextMeshProUGUI toolOneDescriptionText = null;
        [Header("Weapon")]
        [SerializeField]
        private TextMeshProUGUI toolTwoNameText = null;
        [SerializeField]
        private TextMeshProUGUI toolTwoDescriptionText = null;
        [SerializeField]
        [Header("Time")]
        private RectTransform ribbon = null;
        [SerializeField]
        private TextMeshProUGUI timeLeft = null;
        /// <summary>
        /// Holds a pooled view only between OnShowStart and OnHideEnd; null at other times, so each
        /// show after a hide spawns a new one.
        /// </summary>
        private CharacterView characterView = null;
        private System.DateTime timeEnd;
        /// <summary>
        /// Kept as the labor entry; the Person shown on screen is looked up from its id in
        /// OnShowStart.
        /// </summary>
        private Labor labor = null;
        private Forage wig = null;
        private Forage weapon = null;

        /// <summary>
        /// Receives the pack found by valuePackName when the buy button is clicked.
        /// </summary>
        public ValuePackEvent onBuy = new ValuePackEvent();
        private string valuePackName;

        /// <summary>
        /// Call before Show, since OnShowStart and UpdateTime read the labor, items and end time
        /// stored here. DISCOUNT null or empty means full price: the ribbon and off text are hidden
        /// and the full-price sprite is used; otherwise the discount text, ribbon and discount
        /// sprite are shown.
        /// </summary>
        public void SetData(string name, string BUNDLE_TEXT, string PRICE, Labor LABOR, Forage WIG, Forage WEAPON, System.DateTime TIME_END, string DISCOUNT = null)
        {
            this.valuePackName = name;
            this.timeEnd = TIME_END;
            this.labor = LABOR;
            this.wig = WIG;
            this.weapon = WEAPON;

            bool discount = !string.IsNullOrEmpty(DISCOUNT);
            this.buyButtonText.text = PRICE;
            this.buyButtonOffText.text = discount ? DISCOUNT : string.Empty;
            this.ribbon.gameObject.SetActive(discount);
            this.buyButton.image.overrideSprite = discount ? this.buttonDiscountPrice : this.buttonFullPrice;
            this.buyButtonOffText.gameObject.SetActive(discount);

            // Wraps the bundle text between two copies of the ornament sprite, each separated from
            // it by 5 units of space.
            this.packNameText.text = string.Format("<i><b><sprite name=popup_title_ornament_single></b></i><space=5>{0}<space=5><i><b><sprite name=popup_title_ornament_single></b></i>", BUNDLE_TEXT);
        }

        /// <summary>
        /// Shared instances so waiting does not allocate on each yield; 60 seconds while at least
        /// an hour is left, 1 second below that.
        /// </summary>
        private WaitForSeconds _waitMin = new WaitForSeconds(60f);
        private WaitForSeconds _waitSec = new WaitForSeconds(1f);

        /// <summary>
        /// Each pass recomputes the remaining span from Hourglass.ProjectedNow and shows one
        /// floored unit. With 3h 5m left it shows "3h" and waits a minute; with 59m 59s hours
        /// floors to 0, so it shows "59m" and rechecks each second; with 8.2s it shows "8".
        /// </summary>
        private IEnumerator UpdateTime()
        {
            System.TimeSpan diff = System.TimeSpan.Zero;
            while ((diff = timeEnd - Hourglass.ProjectedNow) > System.TimeSpan.Zero)
            {
                // Tested at the top of every pass: as soon as the labor stops reporting IsSealed
                // the dialog starts hiding and the countdown exits.
                if (!this.labor.IsSealed())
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
                    // Only when less than a second is left (for example 0.6s, where hours, minutes
                    // and seconds are all 0) is the label emptied and the loop ended.
                    this.timeLeft.text = string.Empty;
                    break;
                }
            }
        }

        /// <summary>
        /// The lookup uses the name stored by SetData, so it returns the pack that was last set on
        /// this view.
        /// </summary>
        public void OnBuyClick()
        {
            this.onBuy.Invoke(ValuePackManager.instance.GetValuePackByName(this.valuePackName));
            Game.Navigation.Back(this.gameObject);
        }

        /// <summary>
        /// OnShowStart fills the content before the height tween from 0 to 440 starts; OnShowEnd
        /// runs when the half-second OutBack tween finishes.
        /// </summary>
        public override void Show()
        {
            this.OnShowStart();
            RectTransform rt = this.transform as RectTransform;
            // Removes a running hide tween on this rect without completing it, so its OnHideEnd
            // cannot run after this show has started.
            DOTween.Kill(rt);
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, 0);
            rt.DOSizeDelta(new Vector2(rt.sizeDelta.x, 440f), 0.5f)
                .SetEase(Ease.OutBack)
                .OnComplete(this.OnShowEnd);
        }

        protected override void OnShowStart()
        {
            base.OnShowStart();
            if (this.labor != null)
            {
                if (this.characterView == null)
                {
                    this.characterView = PathologicalGames.PoolManager.Pools["views"].Spawn("CharacterView").GetComponent<CharacterView>();
                    this.characterView.transform.SetParent(this.characterContainer.transform, false);
                    this.characterView.Init();
                }
                // Strips the "labor_" text from the labor id to get the Person id, e.g.
                // "labor_abc" becomes "abc", then loads that Person from Collection.
                string id = this.labor.Id.Replace("labor_", string.Empty);
                Person person = Collection.GetObject<Person>(id);
                this.characterView.Person = person;
                this.skillListView.Person = person;

                // Resets the view's scale so its rect height is measured unscaled, then scales the
                // container so the character is half of sizeReference's height, e.g. 500 / 2 = 250
                // over a 500-high view gives 0.5.
                characterView.transform.localScale = Vector3.one;
                float desiredHeight = this.sizeReference.rect.height * 0.5f;
                float currentHeight = ((RectTransform)this.characterView.transform).rect.height;
                float scale = desiredHeight / currentHeight;
                this.characterContainer.localScale = new Vector2(scale, scale);

                this.personName.text = string.Format("{0}\\n<font=\"title_10\"><size=10><color=#7C1B34FF>{1}</color></size></font>", person.DescriptionInfo.Title, person.DescriptionInfo.Description);
            }
            else
            {
                Debug.Log("Person is null");
            }
            // The weapon fills the second item's labels and the wig the first; each uses
            // DisplayUtil for icon markup, and a null item leaves its labels unchanged and only
            // logs.
            if (this.weapon != null)
            {
                this.toolTwoNameText.text = DisplayUtil.ReplaceWithIcons(this.weapon.ItemAmount.Item.DescriptionInfo.Title);
                this.toolTwoDescriptionText.text = DisplayUtil.ReplaceWithIcons(this.weapon.ItemAmount.Item.DescriptionInfo.Description);
            }
            else
            {
                Debug.Log("Hat is null");
            }
            if (this.wig != null)
            {
                this.toolOneNameText.text = DisplayUtil.ReplaceWithIcons(this.wig.ItemAmount.Item.DescriptionInfo.Title);
                this.toolOneDescriptionText.text = DisplayUtil.ReplaceWithIcons(this.wig.ItemAmount.Item.DescriptionInfo.Description);
            }
            else
            {
                Debug.Log("Tool is null");
            }
            // A new countdown starts on each show; OnHideEnd is what stops it.
            StartCoroutine(UpdateTime());
        }

        /// <summary>
        /// Shrinks the height to 0 over half a second with InBack and leaves cleanup to OnHideEnd.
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
            // Stops the countdown first so it cannot call Hide again, then despawns, clears and
            // forgets the character view so the next show spawns another.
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
