/*
 * The settings dialog holds sound and notification toggles kept in PlayerPrefs, a debug section of
 * dev objects, an info panel with version and ids, and links for help, terms, privacy and issue
 * reports. Awake restores the saved toggles and applies them before Start hooks up the toggle
 * events and the language refresh. Show only opens when the tutorial allows settings. A pause of
 * the application also pauses the audio listener.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DriftwoodIsland.Data;
using UnityEngine.UI;
using TMPro;
using DriftwoodIsland.Logic;
using UnityEngine.EventSystems;

namespace DriftwoodIsland{
    public class SettingsView : DialogView {
        [Header("Debug")]
        [SerializeField] public GameObject[] devObjects;
        [SerializeField] public bool devEnabled;
        
        [SerializeField] private ButtonToggle soundToggle;
        [SerializeField] private ButtonToggle notificationToggle;
        [SerializeField] private TextMeshProUGUI textInfo;
        private static SettingsView instance;

        protected override void Awake() {
            base.Awake();
            instance = this;
            // Dev objects are always switched off when the view wakes, whatever the inspector
            // value.
            devEnabled = false;
            ShowDevTools(devEnabled);
            
            // A toggle that was never saved reads as 1, so sound and notifications default to on.
            bool playSounds = PlayerPrefs.GetInt("sound_toggle", 1) == 1;
            soundToggle.isOn = playSounds;
            bool playNotifications = PlayerPrefs.GetInt("notifications_toggle", 1) == 1;
            notificationToggle.isOn = playNotifications;
            // The handlers are called directly to apply the saved state, because their listeners
            // are only added in Start.
            OnSoundToggle(playSounds);
            OnNotificationToggle(playNotifications);
        }

        public static void ShowDevTools(bool toggle)
        {
            // Uses the static instance, so this view's Awake must have run first.
            for (int i = 0; i < instance.devObjects.Length; ++i)
            {
                instance.devObjects[i].SetActive(toggle);
            }
        }
        
        protected override void Start() {
            soundToggle.onValueChanged.AddListener(OnSoundToggle);
            notificationToggle.onValueChanged.AddListener(OnNotificationToggle);
            // Removing before adding keeps the language listener from being registered twice.
            Localization.OnUpdate.RemoveListener(OnLanguageUpdate);
            Localization.OnUpdate.AddListener(OnLanguageUpdate);
            OnLanguageUpdate();
        }

        private void OnLanguageUpdate() {
            soundToggle.SetText(Localization.Get(101), Localization.Get(102));
            notificationToggle.SetText(Localization.Get(693), Localization.Get(694));
        }

        protected override void OnBackButtonClick() {
            base.OnBackButtonClick();
        }

        public void OnNotificationToggle(bool ON) {
            // The choice is written and saved to disk at once.
            PlayerPrefs.SetInt("notifications_toggle", ON ? 1 : 0);
            PlayerPrefs.Save();
            if (!ON)
            {
                // Turning notifications off also clears the ones already scheduled.
                Notifications.ClearAllNotifications();
            }
            
            notificationToggle.SetText(Localization.Get(693), Localization.Get(694));
        }

        public void OnSoundToggle(bool ON) {
            // Sound is switched through the global listener volume, 1 or 0.
            AudioListener.volume = ON ? 1 : 0;
            PlayerPrefs.SetInt("sound_toggle", ON ? 1 : 0);
            PlayerPrefs.Save();
        }

        public override void Show() {
            if (!Game.Instance.TutorialCanOpen("settings")) {
                return;
            }

            base.Show();
            // Each opening starts with the info panel hidden until ShowInfo is called.
            textInfo.gameObject.SetActive(false);
        }

        public void ShowInfo() {
            string playfabId = Game.Instance.PlayfabId;
            // The localization id is built as version.revision.code.
            textInfo.text = string.Format("Game version: {0}\nPlayer Id:\n<margin=20>{1}</margin>\nGame Id:\n<margin=20>{2}</margin>\nLocalization Id:\n<margin=20>{3}</margin>", Application.version, Game.Instance.userId, playfabId, string.Format("{0}.{1}.{2}", Localization.currentVersion, Localization.revision, Localization.currentCode));
            textInfo.gameObject.SetActive(true);
        }

        public void OnHelp() {
            KongregateConnection kongregateConnection = SocialManager.GetConnection<KongregateConnection>();
            // Help does nothing when SocialManager has no such connection.
            if (kongregateConnection != null) {
                kongregateConnection.OpenSupport();
            }
        }

        public void OnTermsOfService() {
            Application.OpenURL("https://www.studio.example/index.php/terms-of-use/");
        }

        public void OnPrivacyPolicy() {
            KongregateConnection kongregateConnection = SocialManager.GetConnection<KongregateConnection>();
            if (kongregateConnection != null) {
                kongregateConnection.OpenPrivacy();
            } else {
                // Without the connection, a public privacy page opens in the browser instead.
                Application.OpenURL("https://www.kongregate.com/pages/privacy");
            }
        }

        System.Collections.IEnumerator OnApplicationPause(bool pause) {
            // Audio pauses and resumes together with the application.
            AudioListener.pause = pause;
            yield return null;
        }

        public void OnReportIssue() {
            // Stays N/A if reading the last story id throws.
            string storyId = "N/A";
            try
            {
                storyId = StoryManager.LastStoryId;
            }
            catch
            {
                
            }
            
            string playerId = string.IsNullOrEmpty(Game.Instance.userId) ? "N/A" : Game.Instance.userId;
            string emailToSend = "support@studio.example";
            // %0A is an encoded line break in the mailto body.
            string body = string.Format("Debug Information%0APlayerId: {0}%0A", playerId);
            // The game id is the account id alone, or the account id and the tag joined by an
            // underscore.
            string playerTag = string.IsNullOrEmpty(Game.Instance.Tag) ? Game.Instance.PlayfabId : string.Format("{0}_{1}", Game.Instance.PlayfabId, Game.Instance.Tag);
            body += string.Format("Game Id: {0}%0A", playerTag);
            body += string.Format("Game version: {0}%0A", Application.version);
            body += string.Format("Current story: {0}%0A", storyId);
            body += string.Format("Client OS: {0}%0A", SystemInfo.operatingSystem);
            body += "%0A%0APlease describe what went wrong. Thank you!";
            // Every space in the link, the subject included, becomes %20.
            Application.OpenURL(string.Format("mailto:{0}?subject=Tinker Island Issue Report&body={1}", emailToSend, body).Replace(" ", "%20"));
        }
    }
}
