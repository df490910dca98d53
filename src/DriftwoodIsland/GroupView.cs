/*
 * A view over a group of models laid out in containerTransform; Load initialises and shows it.
 */
using DriftwoodIsland.Data;
using UnityEngine;

namespace DriftwoodIsland
{
    public class GroupView<T> : BasicView where T : Base
    {
        [SerializeField]
        protected RectTransform containerTransform;

        public virtual void Load()
        {
            Init();
            Refresh();
        }
    }
}
