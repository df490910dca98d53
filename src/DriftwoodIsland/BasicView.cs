/*
 * Base of the game's views: the lifecycle hooks that subclasses override, and Init, Refresh and
 * Clear that show or drop their model. RefreshDelay is the form that AnimationSequence queues.
 */
using System.Collections;
using DriftwoodIsland.Data;
using UnityEngine;

namespace DriftwoodIsland
{
    public class BasicView : MonoBehaviour
    {
        public BasicView()
        {
        }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void Init()
        {
        }

        public virtual void Refresh()
        {
        }

        public virtual void Clear()
        {
        }

        public virtual IEnumerator RefreshDelay(float delay = 0f, float wait = 0f)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }

            Refresh();

            if (wait > 0f)
            {
                yield return new WaitForSeconds(wait);
            }
        }

        // The localized title, else the stored text.
        public static string Title(DescriptionInfo info)
        {
            if (info == null)
            {
                return string.Empty;
            }
            return info.TitleId > 0 ? Localization.Get(info.TitleId) : info.Title;
        }
    }
}
