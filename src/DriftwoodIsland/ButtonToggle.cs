using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace DriftwoodIsland {
    // A button that switches a setting on and off and shows the text of its state. Setting isOn
    // only shows it; a click switches it and tells onValueChanged.
    public class ButtonToggle : UIBehaviour {
        [SerializeField] private Button button;
        [SerializeField] private TextMeshProUGUI text;

        public Toggle.ToggleEvent onValueChanged = new Toggle.ToggleEvent();

        private bool on;
        private string onText = string.Empty;
        private string offText = string.Empty;

        public bool isOn {
            get { return on; }
            set {
                on = value;
                UpdateText();
            }
        }

        protected override void Awake() {
            base.Awake();
            button.onClick.AddListener(OnClick);
        }

        protected override void OnDestroy() {
            button.onClick.RemoveListener(OnClick);
        }

        public void SetText(string ON, string OFF) {
            onText = ON;
            offText = OFF;
            UpdateText();
        }

        private void OnClick() {
            isOn = !isOn;
            onValueChanged.Invoke(on);
        }

        private void UpdateText() {
            text.text = on ? onText : offText;
        }
    }
}
