/*
 * Shows one saved game as a list entry. Assigning Path derives the displayed name through
 * SaveLoadUtil, and assigning either the name or the autosave flag immediately calls Refresh, so
 * the background tint and input field text always match the latest values.
 */
using UnityEngine;
using DriftwoodIsland.Data;
using TMPro;
using UnityEngine.UI;

namespace DriftwoodIsland{
    public class SaveGameItem : BasicView {
        [SerializeField] protected Image background;
        [SerializeField] protected Color autosaveColor, customColor;
        [SerializeField] protected InputField inputField;

        string path;
        string saveGameName;
        bool isAutosave;

        public string Path {
            get {
                return path;
            }
            set {
                path = value;
                // Going through the property rather than the field means a new path also redraws
                // the entry.
                SaveGameName = SaveLoadUtil.GetNameFromPath(path);
            }
        }

        public string SaveGameName {
            get {
                return saveGameName;
            }
            set {
                saveGameName = value;
                Refresh();
            }
        }

        public bool IsAutosave {
            get {
                return isAutosave;
            }
            set {
                isAutosave = value;
                Refresh();
            }
        }

        public override void Refresh() {
            base.Refresh();
            // Autosaves get autosaveColor, every other entry gets customColor.
            background.color = IsAutosave ? autosaveColor : customColor;
            inputField.text = saveGameName;
        }

        public void Delete() {
        }

        public void Save() {
        }

        public void Load() {
        }
    }
    
}
