/*
 * The camp: every finished build stands at its camp slot.
 */
using System.Collections.Generic;
using System.Linq;
using DriftwoodIsland.Data;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    public class CampView : BasicView
    {
        [SerializeField]
        protected RectTransform container;

        /// <summary>
        /// Maps each build on show to its image, so Refresh can reuse, move or remove images
        /// instead of rebuilding them all.
        /// </summary>
        protected Dictionary<Build, Image> buildings = new Dictionary<Build, Image>();

        public void Load()
        {
            Refresh();
        }

        public override void Refresh()
        {
            // A build counts as built when it is unlocked and its Amount is full; a null group
            // gives an empty list, so every image is removed.
            List<Build> built = (Collection.GetGroup<Build>("build", true) ?? new List<Build>()).FindAll(build => !build.IsLocked() && build.Amount != null && build.Amount.IsFull());

            // ToList copies the keys, because removing entries while looping over the dictionary's
            // live keys would throw.
            foreach (Build build in buildings.Keys.ToList())
            {
                if (!built.Contains(build))
                {
                    Destroy(buildings[build].gameObject);
                    buildings.Remove(build);
                }
            }

            foreach (Build build in built)
            {
                Image image;
                if (!buildings.TryGetValue(build, out image))
                {
                    image = new GameObject(build.Id).AddComponent<Image>();
                    image.transform.SetParent(container, false);
                    buildings.Add(build, image);
                }

                Slot slot;
                if (Collection.CookBook.Camp.Slots.TryGetValue(build.SlotId, out slot))
                {
                    // Slot positions count y downward, so PosY is negated for the anchored
                    // position; a build with no slot keeps its last position.
                    image.rectTransform.anchoredPosition = new Vector2(slot.PosX, -slot.PosY);
                }
                image.sprite = Collection.GetIcon(build);
            }
        }
    }
}
