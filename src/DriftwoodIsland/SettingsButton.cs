/*
 * The settings button opens the settings view and shows, on each counter, how many achievements
 * are ready to claim. Its visibility and clicks follow the tutorial's permission for settings,
 * which is checked again on every tutorial update. A coroutine recounts once a second. OnEnable
 * starts that coroutine afresh, and UpdateAchievementCounter reuses OnEnable to restart it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using UnityEngine.EventSystems;

namespace DriftwoodIsland{
    [RequireComponent(typeof(CanvasGroup))]
    public class SettingsButton : UIBehaviour {
        [SerializeField] private CounterView[] counters;
        [SerializeField] private SettingsView settingsView;

        private CanvasGroup canvasGroup;
        public static SettingsButton instance;

        protected override void Awake() {
            base.Awake();
            instance = this;
        }

        protected override void Start() {
            canvasGroup = GetComponent<CanvasGroup>();
            Game.Tutorial.OnTutorialUpdate.AddListener(OnTutorialUpdate);
            OnTutorialUpdate();
        }

        private void OnTutorialUpdate() {
            canvasGroup.interactable = Game.Instance.TutorialCanOpen("settings");
            // A locked button is made fully transparent as well as non-interactive.
            canvasGroup.alpha = canvasGroup.interactable ? 1f : 0f;
        }

        private System.Collections.IEnumerator _coroutine;
        private WaitForSeconds _wait = new WaitForSeconds(1);
        protected override void OnEnable() {
            // Stops the loop that is already running, so repeated calls leave only one counting
            // loop.
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }
            StartCoroutine(_coroutine = UpdateCounters());
        }
        
        protected override void OnDisable() {
        }

        /// <summary>
        /// Does nothing before Awake has set the instance. Otherwise it restarts the loop, and the
        /// new count appears after the first one-second wait.
        /// </summary>
        public static void UpdateAchievementCounter() {
            if (instance != null) {
                instance.OnEnable();
            }
        }

        public void OnClick() {
            if (!Game.Instance.TutorialCanOpen("settings")) {
                return;
            }

            settingsView.Show();
            AudioController.Play("button_click");
        }

        IEnumerator UpdateCounters() {
            while (true)
            {
                yield return _wait;
                int numOfAchievements = 0;
                // An achievement counts when it and the display conditions up its chain are
                // completed and it is not yet claimed.
                foreach (Achievement achievement in AchievementManager.instance.achievements) {
                    bool displayConditionOk = true;
                    Achievement displayCondition = achievement;
                    // At most four links are checked, the achievement itself included. If A needs
                    // B and B is not completed, A is left out, and a fifth link in the chain is
                    // never looked at.
                    int deep = 4;
                    while (displayCondition != null && deep > 0) {
                        deep--;
                        displayConditionOk &= displayCondition.IsCompleted;
                        if (!displayConditionOk) {
                            break;
                        }

                        if (displayConditionOk) {
                            displayCondition = displayCondition.displayCondition;
                        }
                    }

                    displayConditionOk &= !achievement.IsClaimed;

                    if (displayConditionOk) {
                        numOfAchievements++;
                    }
                }

                foreach (CounterView counter in counters) {
                    // Passes this object along with the count to each counter.
                    counter.UpdateCount(gameObject, numOfAchievements);
                }
            }
        }
    }
}
