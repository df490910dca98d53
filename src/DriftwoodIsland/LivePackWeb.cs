/*
 * Logs the given URL, creates a LoaderFromWeb, asks it for a sprite under a fixed file name and
 * logs whatever LoadSprite returns.
 */
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
namespace DriftwoodIsland
{
    public class LivePackWeb : MonoBehaviour
    {
        public static void GetData(string url)
        {
            Debug.Log($"getting data from {url}");


            var loader = new DriftwoodIsland.LoaderFromWeb();
            var sprite = loader.LoadSprite(url, "iOS_pterodactyle_EN.png");
            Debug.Log(sprite);
        }
    }
}
