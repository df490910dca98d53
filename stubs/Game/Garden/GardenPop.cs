// Stand-in for the garden minigame's popup content: pages of typed items (title, text, image,
// buttons...) that GardenPopup lays out.
using System;
using System.Collections.Generic;

namespace TinkerIsland.Game.Garden
{
    [Serializable]
    public class GardenPop
    {
        public List<GardenPopContent> content = new List<GardenPopContent>();
    }

    [Serializable]
    public class GardenPopContent
    {
        public string type;
        public string Text;
        public bool background;
        public string value;
    }
}
