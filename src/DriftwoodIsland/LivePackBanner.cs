using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    /// <summary>
    /// The body of the live pack dialog that its elements are spawned into; it keeps each button
    /// and the payload that button's click hands to LivePackManager.
    /// </summary>
    public class LivePackBanner : MonoBehaviour
    {
        public List<LivePackPayLoad> payloads = new List<LivePackPayLoad>();
        public List<Button> buttons = new List<Button>();
    }
}
