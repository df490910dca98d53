/*
 * Shows one healing spot as a UI card. Init spawns a pooled character view, scales it to half the
 * reference image's height and wires the ad button. Refresh then fills in the name, an energy
 * copy, the skills and the heal countdown from the first assigned person. A rewarded video moves
 * the resting assignment's Start and End back by the configured heal hours. While the card is
 * enabled, a coroutine checks ad availability every five seconds to enable or disable the button.
 * Init must run before Refresh, because Refresh uses the spawned character view.
 */
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using PathologicalGames;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland 
{
    public class RehabItemView : ContainerView<Rehab>
    {
        [SerializeField]
        [Space]
        private TimeStatView timeStatView = null;

        [SerializeField]
        public RushStatView rushButton = null;

        [SerializeField]
        private Button watchAdButton = null;

        [SerializeField]
        private TextMeshProUGUI watchAdText = null;

        [SerializeField]
        private TextMeshProUGUI personName = null;

        [SerializeField]
        private RectTransform characterContainer = null;

        [SerializeField]
        private RectTransform sizeReference = null;

        [SerializeField]
        private EnergyView energyView = null;

        [SerializeField]
        private SkillListView skillListView = null;

        private CharacterView characterView = null;

        private Coroutine checkForAdsRoutine = null;


        public override void Init()
        {
            base.Init();

            // A view is spawned only when none is held, so a repeated Init reuses it; Clear sets
            // it back to null so the next Init spawns a new one.
            if (characterView == null)
            { 
                characterView = PoolManager.Pools["views"].Spawn("CharacterView").GetComponent<CharacterView>();
                characterView.transform.SetParent(characterContainer.transform, false);
                characterView.transform.localScale = Vector3.one;
                characterView.Init();
            }

            // Makes the character's height half of the reference image's preferred height; for
            // example, a preferred height of 400 and a character rect of 100 give a desired height
            // of 200 and a scale of 2.
            float desiredHeight = sizeReference.GetComponent<Image>().preferredHeight * 0.5f;
            float currentHeight = (characterView.transform as RectTransform).rect.height;
            float scale = desiredHeight / currentHeight;
            characterContainer.localScale = new Vector2(scale, scale);

            watchAdText.text = string.Format("-{0}H", Loader.Instance.settings.healHours);

            // Removing the listeners first keeps repeated Init calls from stacking duplicate click
            // handlers.
            watchAdButton.onClick.RemoveAllListeners();
            watchAdButton.onClick.AddListener(OnWatchClick);

            rushButton.Init();
            timeStatView.Init();
        }

        private void OnWatchClick()
        {
            // Removing before adding keeps a single subscription even after several clicks.
            AdsManager.instance.OnVideoAddReward.RemoveListener(OnWatchReward);
            AdsManager.instance.OnVideoAddReward.AddListener(OnWatchReward);
            AdsManager.instance.ShowVideo(
                "Shop Screen - Survivors section",
                string.Format("Reduce heal timer by {0}h", Loader.Instance.settings.healHours),
                gameObject);
        }

        private void OnWatchReward(AdInfo adInfo)
        {
            // Unsubscribes on any reward event, including one raised for a different caller.
            AdsManager.instance.OnVideoAddReward.RemoveListener(OnWatchReward);

            // The reward event is shared, so only ads shown with this gameObject as the caller are
            // applied here.
            if (adInfo.caller == gameObject)
            {
                if (!adInfo.isReward)
                    return;

                if (model != null && model.Assignment != null && model.Assignment.State == AssignmentState.Resting)
                {
                    // Shifting both ends keeps the duration and moves the finish earlier; with
                    // healHours 2, an end at 18:00 becomes 16:00.
                    System.TimeSpan diff = System.TimeSpan.FromHours(Loader.Instance.settings.healHours);
                    model.Assignment.Start = model.Assignment.Start.Subtract(diff);
                    model.Assignment.End = model.Assignment.End.Subtract(diff);
                }
            }
        }

        protected override void OnEnable()
        {
            rushButton.Show();
            // The routine starts on every enable and is stopped in OnDisable, so only one polling
            // loop runs while the card is active.
            checkForAdsRoutine = StartCoroutine(CheckForAds());
        }

        protected override void OnDisable()
        {
            if (checkForAdsRoutine != null)
            {
                StopCoroutine(checkForAdsRoutine);
                checkForAdsRoutine = null;
            }
        }

        IEnumerator CheckForAds()
        {
            var wait = new WaitForSeconds(5);
            while(true)
            {
                // When AdsManager is missing, the button is disabled.
                bool canUseAds = AdsManager.instance != null && AdsManager.instance.IsVideoAvailable;
                watchAdButton.interactable = canUseAds;
                yield return wait;
            }
        }

        public override void Refresh()
        {
            // An unoccupied spot leaves the card unchanged and skips base.Refresh.
            if (!model.IsOccupied())
                return;

            base.Refresh();

            rushButton.Location = model;

            // Only the first person in the assignment is displayed.
            Person person = model.Assignment.People[0];

            characterView.Person = person;

            // Puts the title first and the description after it, wrapped in TMP rich-text tags
            // that set the font, size and color.
            personName.text = string.Format("{0}\\n<font=\"title_10\"><size=10><color=#7C1B34FF>{1}</color></size></font>",
                person.DescriptionInfo.Title,
                person.DescriptionInfo.Description);

            // A new Energy receives the person's Max, RawCurrent and Min, so energyView gets its
            // own object instead of the person's.
            Energy energy = new Energy();
            energy.Max = person.Energy.Max;
            energy.RawCurrent = person.Energy.RawCurrent;
            energy.Min = person.Energy.Min;
            energyView.Energy = energy;

            skillListView.Person = person;

            timeStatView.Duration = model.Duration();
            timeStatView.Countdown = model.Countdown();
        }

        public override void Clear()
        {
            if (characterView != null)
            {
                // Returns the character view to the "views" pool before base cleanup, so a later
                // Init spawns a new one.
                PoolManager.Pools["views"].Despawn(characterView.transform);
                characterView = null;
            }

            base.Clear(); 
        }
    }
}
