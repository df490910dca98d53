/*
 * Speech bubbles over the people cards, saying why a drop was refused; each fades after a while.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DriftwoodIsland
{
    public class BubbleManagerView : BasicView
    {
        [SerializeField]
        protected float duration = 3f;

        protected List<TextMeshProUGUI> bubbles = new List<TextMeshProUGUI>();

        /// <summary>
        /// The bubble is placed at the target's world position when it is added and does not follow
        /// the target afterwards.
        /// </summary>
        public void AddBubble(string text, Transform target)
        {
            TextMeshProUGUI bubble = new GameObject("Bubble").AddComponent<TextMeshProUGUI>();
            bubble.transform.SetParent(transform, false);
            bubble.transform.position = target.position;
            bubble.text = text;
            bubbles.Add(bubble);
            StartCoroutine(RemoveLater(bubble));
        }

        public void RemoveAllBubbles()
        {
            // Stopping the coroutines first keeps any RemoveLater from later destroying a bubble
            // that was already destroyed here.
            StopAllCoroutines();
            foreach (TextMeshProUGUI bubble in bubbles)
            {
                Destroy(bubble.gameObject);
            }
            bubbles.Clear();
        }

        private IEnumerator RemoveLater(TextMeshProUGUI bubble)
        {
            yield return new WaitForSeconds(duration);
            // Each bubble lives duration seconds, 3 by default, counted from its own AddBubble
            // call.
            bubbles.Remove(bubble);
            Destroy(bubble.gameObject);
        }
    }
}
