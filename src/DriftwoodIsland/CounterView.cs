/*
 * A badge counting things for several sources: each source reports its count, the badge shows
 * the sum and hides at zero.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace DriftwoodIsland
{
    public class CounterView : BasicView
    {
        [SerializeField]
        protected TextMeshProUGUI countText;

        private readonly Dictionary<GameObject, int> counts = new Dictionary<GameObject, int>();

        public int Total { get { return counts.Values.Sum(); } }

        public void UpdateCount(GameObject source, int count)
        {
            counts[source] = count;
            Refresh();
        }

        public override void Refresh()
        {
            int total = Total;
            countText.text = total.ToString();
            gameObject.SetActive(total > 0);
        }
    }
}
