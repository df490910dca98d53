/*
 * Shows a story description: setting Text refreshes at once and passes the text through
 * DisplayUtil.ReplaceWithIcons before display.
 */
using DriftwoodIsland.Data;
using PathologicalGames;
using TMPro;
using UnityEngine;

namespace DriftwoodIsland
{
    public class DescriptionItemView : StoryItemView
    {
        [SerializeField]
        protected TextMeshProUGUI descriptionText;

        protected string text;

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                Refresh();
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            // The TextMesh Pro colour tag is put in front of the whole string, so it tints all of
            // the text.
            descriptionText.text = "<#50071DFF>" + DisplayUtil.ReplaceWithIcons(text);
        }
    }
}
