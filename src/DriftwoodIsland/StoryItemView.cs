using UnityEngine;
using UnityEngine.UI;

#if UNITY_EDITOR
using UnityEditor;
#endif


namespace DriftwoodIsland
{
    public class StoryItemView : BasicView
    {
        [SerializeField]
        protected Image background;
        [SerializeField]
        protected bool useBackground;

        public bool UseBackground
        {
            get { return useBackground; }
            set
            {
                useBackground = value;
                if (!background.gameObject.activeSelf && useBackground)
                {
                    background.gameObject.SetActive(true);
                }
                else if (background.gameObject.activeSelf && !useBackground)
                {
                    background.gameObject.SetActive(false);
                }
            }
        }
    }
}
