/*
 * Keeps a sprite field that GetImage fills from a downloaded texture. LoadSprite returns that
 * field's current value, so it is null until GetImage has run to completion as a coroutine.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
namespace DriftwoodIsland
{
    public class LoaderFromWeb
    {
        public Sprite spriteData;
        public Sprite LoadSprite(string url, string name)
        {
            if (!(string.IsNullOrEmpty(url)) && !(string.IsNullOrEmpty(name)))
            {
            }


            return spriteData;
        }
        public IEnumerator GetImage(string url, string name)
        {
            WWW www = new WWW(url);
            yield return www;
            // The rect covers the whole texture, and the pivot sits at the bottom-left corner.
            spriteData = Sprite.Create(www.texture, new Rect(0.0f, 0.0f, www.texture.width, www.texture.height), new Vector2(0, 0));
            yield return null;
        }
    }
}
