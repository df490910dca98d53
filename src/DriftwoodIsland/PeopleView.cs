/*
 * The stack of people free to work. The top card shows the current person of Group (people
 * available and not busy) and is dragged onto a dial; the bottom card shows who comes next. Once the
 * stack runs empty OnPeopleCleared fires and ShouldSend says the queued work may start.
 */
using System.Collections;
using System.Collections.Generic;
using DriftwoodIsland.Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace DriftwoodIsland
{
    public class PeopleView : BasicView
    {
        public UnityEvent<PointerEventData, PersonView> onDown = new UnityEvent<PointerEventData, PersonView>();
        public UnityEvent<PointerEventData, PersonView> onDrag = new UnityEvent<PointerEventData, PersonView>();
        public UnityEvent<PointerEventData, PersonView> onUp = new UnityEvent<PointerEventData, PersonView>();
        /// <summary>
        /// Fired with null pointer data when the group's selection moves, since no pointer event
        /// caused that.
        /// </summary>
        public UnityEvent<PointerEventData, PersonView> onPersonChange = new UnityEvent<PointerEventData, PersonView>();
        public UnityEvent OnPeopleCleared = new UnityEvent();

        public Canvas canvas;
        public RectTransform groupControls;
        public PersonView topView;

        [SerializeField]
        protected PersonView bottomView;

        [SerializeField]
        protected PeopleIndicator indicator;

        public List<Person> models = new List<Person>();

        private NavigatableGroup<Person> group = new NavigatableGroup<Person>();
        /// <summary>
        /// Kept so Show can apply the wish again whenever the number of visible people changes.
        /// </summary>
        private bool showBottomCard;
        /// <summary>
        /// Latches after OnPeopleCleared fires, so an empty stack fires it once until someone is
        /// visible again.
        /// </summary>
        private bool cleared;
        /// <summary>
        /// Set when the stack empties; it stays set until ResetSend, however often Refresh runs
        /// meanwhile.
        /// </summary>
        private bool send;

        public NavigatableGroup<Person> Group { get { return group; } }

        public PersonView CurrentView { get { return topView; } }

        public Person CurrentModel { get { return group.CurrentModel; } }

        public int Total { get { return group.Count; } }

        public bool ShowBottomCard
        {
            get { return showBottomCard; }
            set
            {
                showBottomCard = value;
                // With one person the bottom card would wrap to index 0 and repeat the top card,
                // so it needs at least two.
                bottomView.gameObject.SetActive(showBottomCard && group.Count > 1);
                bottomView.Refresh();
            }
        }

        protected override void Awake()
        {
            topView.peopleView = this;
            bottomView.peopleView = this;
        }

        public override void Init()
        {
            group.Filter = person => person.IsAvailable() && !person.IsBusy();
            group.Reload = () =>
            {
                // The public models list is replaced with the full unfiltered group; a null group
                // becomes an empty list.
                models = Collection.GetGroup<Person>("person") ?? new List<Person>();
                return models;
            };
            // Load calls Init on every refresh, so listeners are cleared before adding to keep
            // each handler registered once.
            group.OnChange.RemoveAllListeners();
            group.OnChange.AddListener(OnChange);
            indicator.OnNavigateLeft.RemoveAllListeners();
            indicator.OnNavigateLeft.AddListener(group.NavigateLeft);
            indicator.OnNavigateRight.RemoveAllListeners();
            indicator.OnNavigateRight.AddListener(group.NavigateRight);
        }

        public void Load()
        {
            Init();
            Refresh();
        }

        public override void Refresh()
        {
            // group.Load may already have called Show through OnChange; Show runs again here
            // because the count and indicator can change while the selection stays.
            group.Load();
            Show();

            // For example, dropping the last free person leaves a count of 0: cleared and send
            // become true and the event fires; a second empty refresh does nothing.
            if (group.Count == 0 && !cleared)
            {
                cleared = true;
                send = true;
                OnPeopleCleared.Invoke();
            }
            else if (group.Count > 0)
            {
                cleared = false;
            }
        }

        private void Show()
        {
            Person current = group.CurrentModel;
            // A card now showing someone else drops the previous person's drag offset and pending
            // drop target.
            if (topView.Person != current)
            {
                topView.transform.localPosition = Vector3.zero;
                topView.SetPotentialDrop(null);
            }
            topView.Person = current;
            topView.gameObject.SetActive(current != null);

            // The next person wraps round: with 3 visible and index 2, the bottom card shows index
            // 0.
            bottomView.Person = group.Get(group.CurrentIndex + 1 < group.Count ? group.CurrentIndex + 1 : 0);
            ShowBottomCard = showBottomCard;
            indicator.Set(group.CurrentIndex, group.Count);
        }

        private void OnChange(GroupChange<Person> change)
        {
            Show();
            onPersonChange.Invoke(null, topView);
        }

        // The queued work may start: the stack ran empty since the last send.
        public bool ShouldSend()
        {
            return send;
        }

        public void ResetSend()
        {
            send = false;
        }

        public void OnDown(PointerEventData data, PersonView view)
        {
            onDown.Invoke(data, view);
        }

        public void OnDrag(PointerEventData data, PersonView view)
        {
            onDrag.Invoke(data, view);
        }

        // After a drop the stack shows who is still free.
        public void OnUp(PointerEventData data, PersonView view)
        {
            onUp.Invoke(data, view);
            // The dropped person may now be busy and filtered out; the group then selects whoever
            // took that place.
            Refresh();
        }

        // New birds join the stack once they have flown in.
        public void AnimateBirds(List<Bird> birds, float delay)
        {
            StartCoroutine(RefreshDelay(delay));
        }
    }
}
