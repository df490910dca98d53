/*
 * A panel that starts hidden and can fetch the data XML from its configured url. UpdateXML runs a
 * coroutine that locks the button while the download is in flight. When the download ends with no
 * error, the coroutine calls Collection.Factory.Upgrade. Show and Hide switch the object on and
 * off, and Show refreshes it as well.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DriftwoodIsland.Data;
using UnityEngine.UI;
using TMPro;

namespace DriftwoodIsland{
    public class SaveGameManager : BasicView {
        public static SaveGameManager instance;
        [SerializeField] protected RectTransform content;
        [SerializeField]
        private string url = "http://data.studio.example/data/driftwoodisland/driftwoodisland.xml";
        [SerializeField] protected TextMeshProUGUI updateXMLText;
        [SerializeField] protected Button updateXMLButton;

        protected List<SaveGameItem> viewList = new List<SaveGameItem>();

        protected override void Awake() {
            instance = this;
            // Deactivating here also puts off Start until the panel is first shown.
            Hide();
        }

        protected override void Start() {
            Refresh();
        }

        public void Save() {
            Refresh();
        }

        public void UpdateXML() {
            StartCoroutine(UpdateXMLCoroutine());
        }

        private IEnumerator UpdateXMLCoroutine() {
            updateXMLButton.interactable = false;
            updateXMLText.text = "UPDATING...";
            print("starting download");
            WWW www = new WWW(url);
            // Waits until the request finishes, whether it succeeded or not.
            yield return www;
            print("download complete");
            if (www != null && www.error == null) {
                Collection.Factory.Upgrade();
            }
            // The label and button are restored whether or not the download worked.
            updateXMLText.text = "UPDATE XML";
            updateXMLButton.interactable = true;
            yield return null;
        }

        public override void Refresh() {
            base.Refresh();

        }

        public void Hide() {
            (transform as RectTransform).anchoredPosition = new Vector2(0, 0);
            if (gameObject.activeSelf) {
                gameObject.SetActive(false);
            }
        }

        public void Show() {
            if (!gameObject.activeSelf) {
                gameObject.SetActive(true);
            }
            Refresh();
        }
    }
}
