/*
 * Shows the occupied rehab slots one at a time through a NavigatableGroup, with a page indicator,
 * a heal timer, a heal-all rush button and a watch-ad button. Load runs Init to wire the button,
 * indicator and group callbacks, then loads the group and refreshes. While the view is enabled, a
 * coroutine refreshes it about once a second, but only when the game is ready and not saving.
 * Filter decides which rehabs appear, and it can also rush or cancel assignments as a side effect.
 * Rush and ad rewards both act on every visible rehab, not only the one currently shown.
 */
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    public class RehabView : GroupView<Rehab>
    {
        [SerializeField]
        protected RectTransform scrollTarget;

        [SerializeField]
        protected RectTransform openRehabButton;

        [SerializeField]
        protected CounterView counterView;

        [Header("Interaction")]
        [SerializeField]
        private TimeStatView timeStatView;

        [SerializeField]
        public RushStatView rushButton;

        [SerializeField]
        private Button watchAdButton;

        [SerializeField]
        private TMPro.TextMeshProUGUI watchAdText;

        [SerializeField]
        private PeopleIndicator indicator;

        [Header("Person")]
        [SerializeField]
        private Image back;

        [SerializeField]
        private TMPro.TextMeshProUGUI personName;

        [SerializeField]
        private RectTransform characterContainer;

        [SerializeField]
        private EnergyView energyView;

        [SerializeField]
        private SkillListView skillListView;

        /// <summary>
        /// Pooled figure of the shown person; it is despawned when there is no person or the
        /// container is inactive.
        /// </summary>
        private CharacterView characterView;

        /// <summary>
        /// Handle of the refresh loop, kept so OnEnable can stop an earlier loop before starting a
        /// new one.
        /// </summary>
        private IEnumerator _coroutine;

        private NavigatableGroup<Rehab> modelGroup = new NavigatableGroup<Rehab>();
        /// <summary>
        /// One cached wait object, reused on every pass of the refresh loop.
        /// </summary>
        private WaitForSeconds _waitForSeconds = new WaitForSeconds(1f);

        /// <summary>
        /// The group's original AfterUpdate, saved so the replacement AfterUpdate can still call
        /// it.
        /// </summary>
        private Action defaultAfterUpdate;

        public RectTransform AnimationTarget
        {
            get
            {
                return openRehabButton;
            }
        }

        public override void Init()
        {
            // AD_HEAL_TIME is in seconds and is shown in hours; 7200 gives "-2H". Refresh rewrites
            // this text with a per-language suffix.
            watchAdText.text = string.Format("-{0}H", GlobalSettings.GetValue(GlobalSettings.Category.AD_HEAL_TIME) / 3600);
            // Init runs on every Load, so old click listeners are removed first to keep one
            // handler.
            watchAdButton.onClick.RemoveAllListeners();
            watchAdButton.onClick.AddListener(OnWatchClick);

            indicator.OnNavigateLeft.AddListener(modelGroup.NavigateLeft);
            indicator.OnNavigateRight.AddListener(modelGroup.NavigateRight);

            rushButton.Init();

            // A CookBook version override sets the rush type only when the CookBook has a
            // non-empty Tag; otherwise the type is Default.
            if (string.IsNullOrEmpty(Collection.CookBook.Tag) == false && Collection.CookBook.VersionOverride != null)
            {
                rushButton.rushType = Collection.CookBook.VersionOverride.RushType;
            }
            else
            {
                rushButton.rushType = RushType.Default;
            }
            rushButton.Rush = OnRush;
            rushButton.Calculate = OnCalculateRush;

            timeStatView.Init();

            modelGroup.OnSelected.AddListener(OnSelected);
            modelGroup.OnChange.AddListener(OnModelChange);
            modelGroup.Filter = this.Filter;
            modelGroup.Reload = () => Collection.GetGroup<Rehab>("rehab", true);
            // The saved delegate must be read before it is replaced on the next line, or the
            // original would be lost.
            defaultAfterUpdate = modelGroup.AfterUpdate;
            modelGroup.AfterUpdate = this.AfterUpdate;
        }

        private void OnWatchClick()
        {
            AdsManager.instance.ShowVideo("Shop Screen - Survivors section", $"Reduce heal timer by {GlobalSettings.GetValue(GlobalSettings.Category.AD_HEAL_TIME) / 3600}h", OnWatchReward);
        }

        private void OnVideoAvailable(bool available)
        {
            watchAdButton.interactable = available;
        }

        void OnWatchReward(bool success)
        {
            if (success == true)
            {
                // The heal is applied only when the ad reports success.
                HealAll();
            }
        }

        private void HealAll()
        {
            var rehabs = modelGroup.VisibleModels;
            foreach (var rehab in rehabs)
            {
                // Only assignments in the Working state are shortened. Slots without an assignment
                // are skipped.
                if (rehab != null && rehab.Assignment != null && rehab.Assignment.State == AssignmentState.Working)
                {
                    TimeSpan time = TimeSpan.FromSeconds(GlobalSettings.GetValue(GlobalSettings.Category.AD_HEAL_TIME));
                    // Start and End both move earlier by the same span, so the duration stays the
                    // same but the heal finishes sooner. With AD_HEAL_TIME 3600, an End of 10:00
                    // becomes 9:00.
                    rehab.Assignment.Start = rehab.Assignment.Start.Subtract(time);
                    rehab.Assignment.End = rehab.Assignment.End.Subtract(time);
                }
            }

            // Refreshes the instance held by Game.RehabView, not necessarily this one.
            Game.RehabView.Refresh();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Stopping any earlier loop keeps exactly one refresh loop running per enable.
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }

            StartCoroutine(_coroutine = ScheduleRefresh());

            AdsManager.OnAdAvailable.AddListener(OnVideoAvailable);
        }

        protected override void OnDisable()
        {
            AdsManager.OnAdAvailable.RemoveListener(OnVideoAvailable);
        }

        public override void Load()
        {
            Init();
            modelGroup.Load();
            Refresh();
        }

        private bool CheckWait()
        {
            return Game.IsReady && !Game.IsSaving;
        }

        private IEnumerator ScheduleRefresh()
        {
            while (true)
            {
                // Each pass first waits until CheckWait holds, then updates the ad button and
                // view, then waits one second.
                yield return new WaitUntil(CheckWait);
                OnVideoAvailable(AdsManager.instance.IsVideoAvailable);
                Refresh();
                
                yield return _waitForSeconds;
            }
        }

        /// <summary>
        /// Returns true for rehabs to display. A rehab is hidden when it is null, has no
        /// assignment, or has no people.
        /// </summary>
        private bool Filter(Rehab model)
        {
            if (model == null)
            {
                return false;
            }

            if (model.Assignment == null)
            {
                return false;
            }

            if (model.Assignment.People == null || model.Assignment.People.Count == 0)
            {
                return false;
            }

            // If Work holds a different assignment for this rehab than the rehab itself does, the
            // rehab's assignment is rushed and the rehab is hidden.
            if (Work.Find(model) != model.Assignment)
            {
                Work.Rush(model.Assignment);
                return false;
            }

            if (model.IsOccupied() && model.Assignment.People[0].IsHealing())
            {
                return true;
            }

            // An occupant that is neither healing nor dead gets its assignment cancelled and the
            // slot hidden. Unoccupied slots and slots whose first person is dead fall through to
            // true.
            if (model.IsOccupied() && model.Assignment.People[0].IsDead() == false)
            {
                Work.Cancel(model.Assignment);
                return false;
            }

            return true;
        }

        private void OnModelChange(GroupChange<Rehab> change)
        {
            OnStateChanged();
        }

        private void OnSelected(Rehab model)
        {
            OnStateChanged();
        }

        private void AfterUpdate()
        {
            defaultAfterUpdate();
        }

        private void OnStateChanged()
        {
            Refresh();
        }

        private void OnRush(ItemModifier itemModifier)
        {
            // Without a current model there is nothing to pay for, so no cost is taken.
            if (modelGroup.CurrentModel == null)
            {
                return;
            }

            var rehab = modelGroup.CurrentModel;

            // The cost is charged once, as a Cost change, before every visible rehab is rushed.
            itemModifier.Item.Change(itemModifier.Add(), ResourceChangeType.Cost);

            var models = modelGroup.VisibleModels;
            foreach (var model in models)
            {
                Work.Rush(model);
            }

            // The amount is floored and logged as a positive number of gems spent.
            int amount = Mathf.FloorToInt(itemModifier.Add().current);
            AnalyticsManager.GemsSpent("rush", rehab.Id, Mathf.Abs(amount));
            AnalyticsManager.EconomyTransaction("Heal All Button", $"{amount} resource_gem, + heal all survivors", amount, "Heal All Button");
            rushButton.Refresh();
            Refresh();
        }

        private ItemModifier OnCalculateRush()
        {
            // The heal-all price is the sum over every visible rehab, expressed in "resource_gem".
            // For example, costs of 10 and 15 give 25.
            var models = modelGroup.VisibleModels;

            ItemModifier result = new ItemModifier();
            result.Item = Collection.GetObject<Resource>("resource_gem");
            result.Current = 0;


            foreach (var model in models)
            {
                ItemModifier gemsCostModifier = null;
                if (string.IsNullOrEmpty(Collection.CookBook.Tag) == false && Collection.CookBook.VersionOverride != null)
                {

                    // Under a version override, Half uses CalculateHalfCost, while Default and
                    // Fixed both use CalculateHealCost.
                    switch (Collection.CookBook.VersionOverride.RushType)
                    {
                        case RushType.Default:
                            {
                                gemsCostModifier = ShopManager.instance.CalculateHealCost(model);
                            }
                            break;
                        case RushType.Fixed:
                            {
                                gemsCostModifier = ShopManager.instance.CalculateHealCost(model);
                            }
                            break;
                        case RushType.Half:
                            {
                                gemsCostModifier = ShopManager.instance.CalculateHalfCost(model);
                            }
                            break;
                    }
                }
                else
                {
                    gemsCostModifier = ShopManager.instance.CalculateHealCost(model);
                }
                
                result.Current += gemsCostModifier.Current;
            }

            return result;
        }

        private void Trace()
        {

        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void Open()
        {
            gameObject.SetActive(true);
            // The shop view is refreshed too whenever this view opens.
            Game.ShopView.Refresh();
            Refresh();
        }

        public override void Refresh()
        {
            var format = string.Empty;
            // Only "zh" gets its own hour suffix; every other language uses "H".
            switch (Localization.currentCode)
            {
                default:
                    {
                        format = "-{0}H";
                    }
                    break;
                case "zh":
                    {
                        format = "-{0}小时";
                    }
                    break;
            }
            watchAdText.text = string.Format(format, GlobalSettings.GetValue(GlobalSettings.Category.AD_HEAL_TIME) / 3600);

            // The container is hidden and the view stops when the group is empty, and shown again
            // once it has models. This count comes from the previous load, because modelGroup.Load
            // runs after this check.
            if (containerTransform.gameObject.activeSelf && modelGroup.Count == 0)
            {
                containerTransform.gameObject.SetActive(false);
                return;
            }
            else if (containerTransform.gameObject.activeSelf == false && modelGroup.Count > 0)
            {
                containerTransform.gameObject.SetActive(true);
            }


            // The group reloads on every refresh, so Filter and its rush or cancel side effects
            // run on each one-second pass.
            modelGroup.Load();

            counterView.UpdateCount(gameObject, modelGroup.Count);

            scrollTarget.SetAsFirstSibling();

            rushButton.Refresh();
            rushButton.Show();

            indicator.Set(modelGroup.CurrentIndex, modelGroup.Count);

            Rehab rehab = modelGroup.CurrentModel;

            if (rehab == null)
            {
                return;
            }

            // Only the first person of the assignment is displayed.
            Person person = rehab.Assignment.People[0];

            // The figure is built only while the container is active in the hierarchy; otherwise
            // the else branch returns it to the pool.
            if (person != null && containerTransform.gameObject.activeInHierarchy)
            {
                if (characterView == null)
                {
                    characterView = PoolManager.Pools["views"].Spawn("CharacterView", characterContainer.transform).GetComponent<CharacterView>();
                    characterView.transform.localScale = Vector2.one;
                    var rect = characterView.transform as RectTransform;
                    // Anchoring at bottom centre with a zero position stands the figure on the
                    // middle of the container's bottom edge.
                    rect.anchorMax = rect.anchorMin = new Vector2(0.5f, 0f);
                    rect.anchoredPosition = Vector2.zero;
                    characterView.Init();
                }


                // A title or description id above zero is looked up through Localization;
                // otherwise the raw text is used.
                var title = person.DescriptionInfo.TitleId > 0 ? Localization.Get(person.DescriptionInfo.TitleId) : person.DescriptionInfo.Title;
                var description = person.DescriptionInfo.DescriptionId > 0 ? Localization.Get(person.DescriptionInfo.DescriptionId) : person.DescriptionInfo.Description;
                personName.text = string.Format("{0}\n<font=\"title_10\"><size=10><color=#7C1B34FF>{1}</color></size></font>", title, description);

                energyView.SetEnergy(person.Energy);

                skillListView.Person = person;

                if (characterView != null)
                {
                    characterView.Person = person;
                }
            }
            else if (characterView != null)
            {

                PoolManager.Pools["views"].Despawn(characterView.transform);
                characterView.Clear();
                characterView = null;
            }

            // The timer shows the rehab's projected countdown against its projected duration.
            timeStatView.SetTime(rehab.ProjectedCountdown(), rehab.ProjectedDuration());
        }

        public override void Clear()
        {
            base.Clear();
        }

        public void PlaySoundComplete()
        {
            AudioController.Play("heal");
        }
    }
}
