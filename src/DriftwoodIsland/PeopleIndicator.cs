/*
 * Where the player is in a list of people: "index/count", and arrows that ask to move left or
 * right, shown only where there is somewhere to go.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    public class PeopleIndicator : BasicView
    {
        [SerializeField]
        protected Button leftButton;

        [SerializeField]
        protected Button rightButton;

        [SerializeField]
        protected TextMeshProUGUI indexText;

        public UnityEvent OnNavigateLeft = new UnityEvent();
        public UnityEvent OnNavigateRight = new UnityEvent();

        protected override void Awake()
        {
            leftButton.onClick.AddListener(OnNavigateLeft.Invoke);
            rightButton.onClick.AddListener(OnNavigateRight.Invoke);
        }

        public void Set(int index, int count)
        {
            indexText.text = count > 0 ? string.Format("{0}/{1}", index + 1, count) : string.Empty;
            leftButton.gameObject.SetActive(index > 0);
            rightButton.gameObject.SetActive(index < count - 1);
        }
    }
}
