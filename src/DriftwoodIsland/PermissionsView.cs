/*
 * A dialog that shows itself only the first time Check runs, after saving a PlayerPrefs flag that
 * it has asked. The Allow button registers notifications and hides it. Awake stores the static
 * instance, so other code can reach it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland {
    // Asks once, when the tutorial is over, for leave to send local notifications.
    public class PermissionsView : DialogView {
        public static PermissionsView instance;

        private const string ASKED_KEY = "notifications_permission_asked";

        [SerializeField] private Button allowButton;

        protected override void Awake() {
            instance = this;
            base.Awake();
        }

        protected override void Start() {
            base.Start();
            // Removing before adding keeps OnAllow from being registered twice if Start runs
            // again.
            allowButton.onClick.RemoveListener(OnAllow);
            allowButton.onClick.AddListener(OnAllow);
        }

        public void Check() {
            if (PlayerPrefs.GetInt(ASKED_KEY, 0) == 1) {
                return;
            }
            // The flag is saved before Show, so a dialog closed without Allow is not offered
            // again.
            PlayerPrefs.SetInt(ASKED_KEY, 1);
            PlayerPrefs.Save();
            Show();
        }

        public void OnAllow() {
            Notifications.RegisterNotifications();
            Hide();
        }
    }
}
