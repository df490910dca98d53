/*
 * Shows a purchase dialog for a pack holding a character and two tools, with a countdown. SetData
 * stores the pack name, end time, person, Forage and Labor plus the price and discount display;
 * the tool and character texts are only filled in OnShowStart, so SetData must come before Show.
 * Show grows the panel to 440 high and starts the countdown, Hide shrinks it to 0, and OnHideEnd
 * stops the countdown and returns the pooled character view. Buying raises onBuy with the pack
 * looked up by name, then navigates back.
 */
using System;
using System.Collections;
using DriftwoodIsland.Data;
using DG.Tweening;
using DriftwoodIsland.Logic;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    public class ValuePackFiveView : DialogView
    {
        [Header("Value Pack Name")]
        [SerializeField] private TextMeshProUGUI packNameText;
        
        [Header("Buy Button")]
        [SerializeField] private Button buyButton;
        [SerializeField] private Sprite buttonDiscountPrice;
        [SerializeField] private Sprite buttonFullPrice;
        [SerializeField] private TextMeshProUGUI buyButtonText;
        [SerializeField] private TextMeshProUGUI buyButtonOffText;

        
        [Header("Character")]
        [SerializeField] private TextMeshProUGUI personName;
        [SerializeField] private RectTransform characterContainer;
        [SerializeField] private RectTransform sizeReference;
        [SerializeField] private SkillListView skillListView;

        [Header("Tool One")]
        [SerializeField] private TextMeshProUGUI toolOneNameText;
        [SerializeField] private TextMeshProUGUI toolOneDescriptionText;
        
        [Header("Tool Two")]
        [SerializeField] private TextMeshProUGUI toolTwoNameText;
        [SerializeField] private TextMeshProUGUI toolTwoDescriptionText;
        
        [Header("Time")]
        [SerializeField] private RectTransform ribbon;
        [SerializeField] private TextMeshProUGUI timeLeft;

        private CharacterView characterView;
        private DateTime timeEnd;
        private Person person;
        /// <summary>
        /// Shown in the "Tool Two" texts; mech below feeds "Tool One".
        /// </summary>
        private Forage weapon;
        private Labor mech;
        private string valuePackName;

        public ValuePackEvent onBuy = new ValuePackEvent();
        
        /// <summary>
        /// Reused by every pass of the countdown so waiting allocates nothing new.
        /// </summary>
        WaitForSeconds _waitMin = new WaitForSeconds(60);
        WaitForSeconds _waitSec = new WaitForSeconds(1);
        
        public void SetData(
            string name,
            string BUNDLE_TEXT,
            string PRICE, 
            Person PERSON,
            Forage WEAPON, 
            Labor MECH_LABOR,
            DateTime TIME_END,
            string DISCOUNT = null
        )
        {
            this.valuePackName = name;
            this.timeEnd = TIME_END;
            this.person = PERSON;
            this.weapon = WEAPON;
            this.mech = MECH_LABOR;
            // A null or empty DISCOUNT hides the discount label and ribbon and uses the full-price
            // sprite; a non-empty one shows both and swaps in the discount sprite.
            bool hasDiscount = !string.IsNullOrEmpty(DISCOUNT);
            this.buyButtonText.text = PRICE;
            
            this.buyButtonOffText.text = hasDiscount ? DISCOUNT : string.Empty;
            this.ribbon.gameObject.SetActive(hasDiscount);
            this.buyButton.image.overrideSprite = hasDiscount ? this.buttonDiscountPrice : this.buttonFullPrice;
            this.buyButtonOffText.gameObject.SetActive(hasDiscount);
            
            packNameText.text = $"<i><b><sprite name=popup_title_ornament_single></b></i><space=5>{BUNDLE_TEXT}<space=5><i><b><sprite name=popup_title_ornament_single></b></i>";
        }
        
        IEnumerator UpdateTime()
        {
            TimeSpan timeLeft = TimeSpan.Zero;
            // Re-reads the projected time on each pass; the loop ends on its own once no time
            // remains, leaving the last label.
            while ((timeLeft = this.timeEnd - Hourglass.ProjectedNow) > TimeSpan.Zero)
            {
                // Counting continues only while the person is null or sealed; an unsealed person
                // closes the dialog through Hide.
                if (this.person == null || this.person.IsSealed())
                {
                    int hours = Mathf.FloorToInt((float)timeLeft.TotalHours);
                    int minutes = Mathf.FloorToInt((float)timeLeft.TotalMinutes);
                    int seconds = Mathf.FloorToInt((float)timeLeft.TotalSeconds);

                    // Picks the largest non-zero unit: 3 h 10 m shows "3h" and rechecks after 60
                    // s, while 12 m shows "12m" and 40 s shows "40", rechecking every second.
                    if (hours > 0)
                    {
                        this.timeLeft.SetText("{0}h", hours);
                        yield return this._waitMin;
                    }
                    else if (minutes > 0)
                    {
                        this.timeLeft.SetText("{0}m", minutes);
                        yield return this._waitSec;
                    }
                    else if (seconds > 0)
                    {
                        this.timeLeft.SetText("{0}", seconds);
                        yield return this._waitSec;
                    }
                    else
                    {
                        // Reached only when under one second remains, so the label is blanked
                        // instead of showing 0.
                        this.timeLeft.text = string.Empty;
                        break;
                    }
                }
                else
                {
                    this.Hide();
                    break;
                }
            }
        }
        
        public void OnBuyClick()
        {
            // The event receives whatever GetValuePackByName returns for the stored name;
            // navigation back follows after listeners run.
            this.onBuy.Invoke(ValuePackManager.instance.GetValuePackByName(valuePackName));
            Game.Navigation.Back(this.gameObject);
        }

        public override void Show()
        {
            this.OnShowStart();
            var rectTransform = (RectTransform)this.transform;
            // Stops any leftover size tween, such as a hide still in progress, before resetting
            // the height to 0 so the two animations don't fight.
            rectTransform.DOKill();
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 0);
            rectTransform.DOSizeDelta(new Vector2(rectTransform.sizeDelta.x, 440f), 0.5f).SetEase(Ease.OutBack).OnComplete(this.OnShowEnd);
        }

        protected override void OnShowStart()
        {
            base.OnShowStart();
            if(person != null)
            {
                if (this.characterView == null)
                {
                    // Spawned from the "views" pool only when none is held; parenting with
                    // worldPositionStays false lets it take the container's layout.
                    this.characterView = PoolManager.Pools["views"].Spawn("CharacterView").GetComponent<CharacterView>();
                    this.characterView.transform.SetParent(this.characterContainer.transform, false);
                    this.characterView.Init();
                }
                
                this.characterView.Person = person;
                this.skillListView.Person = person;
                this.characterView.transform.localScale = Vector3.one;
                //Scale Adventurer Image
                float rightTargetHeight = (this.sizeReference.rect.height * .5f);
                float viewHeight = ((RectTransform) this.characterView.transform).rect.height;
                float newScale = rightTargetHeight / viewHeight;
                
                this.characterContainer.localScale = new Vector2(newScale, newScale);
                   
                personName.text = string.Format(
                    "{0}\\n<font=\"title_10\"><size=10><color=#7C1B34FF>{1}</color></size></font>",
                    person.DescriptionInfo.Title,
                    person.DescriptionInfo.Description
                );
            }
            else
            {
                Debug.Log("Person is null");
            }
            // Each missing reward only logs; its texts keep whatever they showed before.
            if(weapon != null)
            {
                toolTwoNameText.text = DisplayUtil.ReplaceWithIcons(weapon.ItemAmount.Item.DescriptionInfo.Title);
                toolTwoDescriptionText.text = DisplayUtil.ReplaceWithIcons(weapon.ItemAmount.Item.DescriptionInfo.Description);
            }
            else
            {
                Debug.Log("Hat is null");
            }
            if(mech != null)
            {
                toolOneNameText.text = DisplayUtil.ReplaceWithIcons(mech.DescriptionInfo.Title);
                toolOneDescriptionText.text = DisplayUtil.ReplaceWithIcons(mech.DescriptionInfo.Description);
            }
            else
            {
                Debug.Log("Tool is null");
            }
            // A fresh countdown starts on each show; StopAllCoroutines in OnHideEnd ends it.
            StartCoroutine(this.UpdateTime());
        }
        
        public override void Hide()
        {
            this.OnHideStart();
            var rectTransform = (RectTransform)this.transform;
            // Same 0.5 s length as Show but eased InBack; OnHideEnd runs only when the shrink
            // completes.
            rectTransform.DOSizeDelta(new Vector2(rectTransform.sizeDelta.x, 0), 0.5f).SetDelay(.0f).SetEase(Ease.InBack).OnComplete(this.OnHideEnd);
        }
                
        protected override void OnHideEnd()
        {
            // Stops the countdown, then despawns the character view, clears it and nulls the field
            // so the next show spawns a new one.
            this.StopAllCoroutines();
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
