/*
 * Pooled image row. It loads a texture from Resources by path and sizes its layout to the texture,
 * halved when value is "half": a 400×300 texture gives 200×150. An optional background can be
 * shown. Destroy unloads the texture.
 */
using TinkerIsland.Game.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace TinkerIsland.Game.Garden
{
    public class GardenPopupImage : Poolable
    {
        [SerializeField] RawImage image;
        [SerializeField] LayoutElement layoutElement;
        [SerializeField] Image background;

        public void Init(string path, bool background, string value)
        {
            this.background.enabled = background;
            image.texture = Resources.Load<Texture>(path);

            float mod = value == "half" ? 0.5f : 1f;

            // If the load fails, the texture is null and the preferred size keeps its last value.
            if (image.texture != null)
            {
                layoutElement.preferredWidth = Mathf.RoundToInt(image.texture.width * mod);
                layoutElement.preferredHeight = Mathf.RoundToInt(image.texture.height * mod);
            }
        }

        public override void Destroy()
        {
            if (image.texture != null)
            {
                // The texture is unloaded here, so it is not held while this row waits in the
                // pool.
                Resources.UnloadAsset(image.texture);

                image.texture = null;
            }

            base.Destroy();
        }
    }
}
