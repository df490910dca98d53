/*
 * A shop entry that sells one person. Refresh builds the deal from the model, finds the person by
 * the deal's gainId, and fills the figure, name, energy, skills and price. The figure is a
 * CharacterView taken from the "views" pool. Init spawns it once, Refresh spawns it again if it is
 * missing, and Clear returns it to the pool. OnBuyClick pays, animates the person out of the entry
 * and reports the purchase. If the player can't pay, it opens the missing-resources view instead.
 */
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    public class PersonShopItemView : ShopItemView<ShopItem>
    {
        [Space]

        [SerializeField]
        private TMPro.TextMeshProUGUI priceText;

        [SerializeField]
        private TMPro.TextMeshProUGUI personName;

        [SerializeField]
        private RectTransform characterContainer;

        [SerializeField]
        private RectTransform sizeReference;

        [SerializeField]
        private EnergyView energyView;

        [SerializeField]
        private SkillListView skillListView;

        [SerializeField]
        public RectTransform AnimationTarget;

        /// <summary>
        /// Spawned lazily from the pool, and null whenever the entry has been cleared.
        /// </summary>
        private CharacterView characterView;

        public override void Init()
        {
            base.Init();

            // The null check keeps a repeated Init from spawning a second figure into the
            // container.
            if (characterView == null)
            {
                characterView = PoolManager.Pools["views"].Spawn("CharacterView", characterContainer.transform).GetComponent<CharacterView>();
                // Resetting the scale means the figure's size depends only on the container scale
                // that Refresh sets.
                characterView.transform.localScale = Vector3.one;
                characterView.Init();
            }
        }

        public override void Refresh()
        {
            base.Refresh();

            // Refresh can run after Clear has returned the figure to the pool, so the figure is
            // respawned here.
            if (characterView == null)
            {
                Init();
            }

            costGain = new ShopCostGain(model, model);

            string costString = string.Empty;

            // Each price tag overwrites costString, so only the last tag the ShopManager returns
            // is shown.
            foreach (var priceTag in ShopManager.instance.GetPriceTags(costGain))
            {
                costString = DisplayUtil.ToString(priceTag, true, true);
            }

            var person = Collection.GetObject<Person>(costGain.gainId);
            characterView.Person = person;

            if (characterView.Person != null)
            {
                // The figure is scaled so its height matches half the reference image's preferred
                // height. For example, a preferred height of 200 gives 100, and a character rect
                // height of 400 then gives a scale of 0.25.
                var sizeReferenceHeight = sizeReference.GetComponent<Image>().preferredHeight * 0.5f;
                var characterHeight = (characterView.transform as RectTransform).rect.height;
                var scale = sizeReferenceHeight / characterHeight;

                characterContainer.localScale = Vector2.one;
                characterContainer.localScale = new Vector2(scale, scale);
            }

            // Languages listed in Localization.Replacables use the description line without the
            // title_10 font tag. All other languages render it in that font.
            if (Localization.Replacables.Contains(Localization.currentCode))
            {
                personName.text = string.Format("{0}\n<size=10><color=#7C1B34FF>{1}</color></size>", person.DescriptionInfo.Title, person.DescriptionInfo.Description);
            }
            else
            {
                personName.text = string.Format("{0}\n<font=\"title_10\"><size=10><color=#7C1B34FF>{1}</color></size></font>", person.DescriptionInfo.Title, person.DescriptionInfo.Description);
            }
            // The EnergyView receives a new Energy object carrying the person's Max, RawCurrent
            // and Min values, not the person's own Energy instance.
            Energy energy = new DriftwoodIsland.Data.Energy();
            energy.Max = person.Energy.Max;
            energy.RawCurrent = person.Energy.RawCurrent;
            energy.Min = person.Energy.Min;
            energyView.SetEnergy(energy);

            skillListView.Person = person;

            priceText.text = costString;
        }

        public override void Clear()
        {
            // The figure goes back to the pool and is re-initialised, and the field is nulled so
            // the next Refresh or Init spawns a fresh one.
            if (characterView != null)
            {
                PoolManager.Pools["views"].Despawn(characterView.transform);
                characterView.Init();
                characterView = null;
            }
            base.Clear();
        }


        public void OnBuyClick()
        {
            // EnableBuying is cleared as soon as a purchase starts, so repeated clicks return here
            // until it is set true again.
            if (!EnableBuying)
            {
                return;
            }

            if (ShopManager.instance.CanPay(CostGain))
            {
                EnableBuying = false;
                ShopManager.instance.TryToPay(CostGain, null, null);
                StartBuyAnimation();
                // Gems are counted only when the cost item is "resource_gem". GemsSpent gets the
                // absolute value, so a Current of -50 is reported as 50.
                int gems = CostGain.CostItemModifier.Item.Id == "resource_gem" ? (int)CostGain.CostItemModifier.Current : 0;
                if (gems != 0)
                {
                    AnalyticsManager.GemsSpent("Buy a character from shop", costGain.ShopItem.Id, Mathf.Abs(gems));
                }
                AudioController.Play("rush_button_click");
                AnalyticsManager.EconomyTransaction("Buy Survivor", string.Format("{0} {1}, {2} {3} ", (int)CostGain.CostItemModifier.Current, CostGain.CostItemModifier.Item.Id, "unlocks", costGain.gainId), gems, "Shop Screen - Survivors section");
            }
            else
            {
                // When the cost can't be paid, MissingManager describes what is lacking. A toast
                // appears if buying is impossible anyway.
                MissingInfo missingInfo = MissingManager.instance.Buy(CostGain);

                if (!missingInfo.canBuy)
                {
                    ToastView.instance.AddToast(Localization.Get(166), 2.5f);
                }
                // The missing-resources view receives this method as its callback.
                missingInfo.callback = OnBuyClick;

                MissingView.instance.Show(missingInfo);
            }
        }

        private void StartBuyAnimation()
        {
            var person = Collection.GetObject<Person>(costGain.gainId);
            // The unlocked person is animated starting from characterContainer. The container is
            // then hidden, and nothing in this class shows it again.
            Game.DialogNewCharacterUnlocked.Animate(person, characterContainer);
            characterContainer.gameObject.SetActive(false);
        }
    }
}
