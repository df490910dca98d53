/*
 * Groups story item views under one block: it reparents each added view and adjusts layout padding
 * by background use, and Clear despawns the views back to the views pool.
 */
using UnityEngine;
using PathologicalGames;
using System.Collections.Generic;
using DriftwoodIsland.Data;
using UnityEngine.UI;
using DriftwoodIsland.Logic;

namespace DriftwoodIsland
{
    public class TextBlockView : StoryItemView
    {
        protected List<StoryItemView> list = new List<StoryItemView>();

        public override void Init()
        {
            base.Init();
            // Init empties the list and despawns any views that were added before.
            Clear();
        }

        public void AddView(StoryItemView view)
        {
            view.transform.SetParent(transform, false);

            // The child's padding is zeroed unless the child has a background and the block has
            // none, and in that case the child must carry a VerticalLayoutGroup.
            if (!view.UseBackground || UseBackground)
            {
                var vertical = view.GetComponent<VerticalLayoutGroup>();
                vertical.padding = new RectOffset(0, 0, 0, 0);
            }

            var horizontal = GetComponent<HorizontalLayoutGroup>();
            if (useBackground)
            {
                horizontal.childAlignment = TextAnchor.MiddleLeft;
                horizontal.padding = new RectOffset(10, 10, 10, 10);
            }
            else
            {
                horizontal.childAlignment = TextAnchor.UpperLeft;
                horizontal.padding = new RectOffset(0, 0, 0, 0);
            }
            
            list.Add(view);    
        }

        public override void Clear()
        {
            // Walking backwards lets RemoveAt run without shifting the entries not yet visited.
            for (int i = list.Count - 1; i >= 0; --i)
            {
                list[i].Clear();
                PoolManager.Pools["views"].Despawn(list[i].transform);
                list.RemoveAt(i);    
            }
        }
    }
}
