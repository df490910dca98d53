/*
 * A dial of locations with a handle at the screen's edge. The dial keeps one view per location of
 * its group (views of locked or hidden ones stay inactive), one current location that the handle
 * shows and that person cards are dropped on, and the "new" badges. Pressing the handle opens the
 * dial, which then sits on GameNavigation until it closes. Opening and closing run the Start,
 * Animation and End steps that subclasses animate; the *Delay forms are the steps that jobs queue
 * on AnimationSequence.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DriftwoodIsland.Data;
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    /// <summary>
    /// TModel is the kind of location shown and TView is its container view. viewHandle and
    /// dialView are never assigned in this class: Init uses viewHandle and OpenDialStart uses
    /// dialView, so both must be set before these run.
    /// </summary>
    public abstract class VerticalDialView<TModel, TView> : BasicView
        where TModel : Location
        where TView : ContainerView<TModel>
    {
        [SerializeField]
        protected RectTransform dialTransform;

        [SerializeField]
        protected RectTransform handleTransform;

        [SerializeField]
        protected RectTransform containerTransform;

        [SerializeField]
        protected Canvas canvas;

        [SerializeField]
        protected Canvas handleCanvas;

        // The content group whose locations the dial shows.
        [SerializeField]
        protected string groupId = typeof(TModel).Name.ToLowerInvariant();

        // The side of the screen the dial opens from.
        public GroupOrientation Type = GroupOrientation.Bottom;

        protected RectTransform rectTransform;
        protected HandleView viewHandle;
        protected BasicView dialView;

        /// <summary>
        /// The dictionary holds every spawned view, visible or not. viewList holds only the visible
        /// ones, in group order, after each Reload.
        /// </summary>
        protected Dictionary<TModel, TView> modelToViewDictionary = new Dictionary<TModel, TView>();
        protected List<TView> viewList = new List<TView>();
        protected TModel currentModel;
        /// <summary>
        /// isDialOpen is true from OpenDialStart until CloseDialEnd. isAnimating covers a whole
        /// open or close run and blocks handle presses and Close while it lasts.
        /// </summary>
        protected bool isDialOpen;
        protected bool isAnimating;

        protected float handleStartDistance;
        protected float handleEndDistance;
        protected float handleHiddenDistance;
        protected float dialStartDistance;
        protected float dialEndDistance;

        protected float durationDialShow = 0.5f;
        protected float durationDialHide = 0.5f;
        protected float durationHandleShow = 0.5f;
        protected float durationHandleHide = 0.5f;

        protected float delayDialShow;
        protected float delayDialHide;
        protected float delayHandleShow;
        protected float delayHandleHide;

        /// <summary>
        /// The handle's single badge is keyed by null. Each location badge is keyed by its view, so
        /// the two sets live in separate managers.
        /// </summary>
        protected TagManager handleTagManager = new TagManager();
        protected TagManager groupTagManager = new TagManager();

        private bool useEmpty;
        /// <summary>
        /// Starts true, so the first UpdateState acts only if the handle has to hide.
        /// </summary>
        private bool handleShown = true;
        /// <summary>
        /// Time of the next Tick. It starts at 0, so the first Update ticks at once.
        /// </summary>
        private float nextTick;

        public HandleView HandleView { get { return viewHandle; } }

        public TModel CurrentModel { get { return currentModel; } }

        public TView CurrentView { get { return Get(currentModel); } }

        public bool IsOpen { get { return isDialOpen; } }

        // With UseEmpty the handle shows even when the dial has no location.
        public bool UseEmpty
        {
            get { return useEmpty; }
            set
            {
                useEmpty = value;
                // The setter re-runs UpdateState, so the handle appears or hides as soon as the
                // value changes.
                UpdateState();
            }
        }

        protected override void Awake()
        {
            rectTransform = transform as RectTransform;
            // The listener added here is removed in OnDestroy, so a destroyed dial no longer
            // receives back events.
            Game.Navigation.onBack.AddListener(OnNavigation);
        }

        protected override void OnDestroy()
        {
            Game.Navigation.onBack.RemoveListener(OnNavigation);
        }

        public override void Init()
        {
            viewHandle.Init();
            // onDown is assigned rather than added, so calling Init again does not stack handlers.
            viewHandle.onDown = OnHandleDown;
        }

        /// <summary>
        /// Reload must run before AutoSelect, because AutoSelect picks from viewList. Refresh then
        /// runs Reload once more and updates the handle, state and badges.
        /// </summary>
        public virtual void Load()
        {
            Init();
            Reload();
            AutoSelect();
            Refresh();
        }

        // Gives every location of the group that passes CreationChecker a view, drops the views of
        // locations gone, and lists the visible views in the group's order.
        public virtual void Reload()
        {
            // A missing group counts as empty, which removes every view.
            List<TModel> models = Collection.GetGroup<TModel>(groupId, true) ?? new List<TModel>();

            // Iterates over a copy of the keys, because Remove edits the dictionary during the
            // loop.
            foreach (TModel model in modelToViewDictionary.Keys.ToList())
            {
                if (!models.Contains(model))
                {
                    Remove(modelToViewDictionary[model]);
                }
            }

            foreach (TModel model in models)
            {
                // A model that CreationChecker rejects gets no view and is checked again on every
                // Reload.
                if (!modelToViewDictionary.ContainsKey(model) && CreationChecker(model))
                {
                    Add(model);
                }
            }

            ProcessViews();

            // viewList is rebuilt from scratch, so the order that Add gave is replaced by the
            // group's order.
            viewList.Clear();
            foreach (TModel model in models)
            {
                TView view = Get(model);
                if (view == null)
                {
                    continue;
                }

                // A pooled view keeps its Button when reused. The check stops it from gaining a
                // second component and click listener.
                if (view.GetComponent<Button>() == null)
                {
                    view.gameObject.AddComponent<Button>().onClick.AddListener(() => OnViewClick(view));
                }

                // A hidden view stays mapped but inactive, so it can reappear later without being
                // spawned again.
                bool visible = VisibiltyChecker(model);
                view.gameObject.SetActive(visible);
                if (visible)
                {
                    viewList.Add(view);
                }
            }
        }

        public override void Refresh()
        {
            Reload();

            foreach (TView view in viewList)
            {
                view.Refresh();
            }

            // Chooses a new location when there is none, or when the current one's view is hidden
            // or gone.
            if (currentModel == null || !viewList.Contains(CurrentView))
            {
                AutoSelect();
            }

            // The handle is updated here as well, because AutoSelect, which also updates it, runs
            // only in the case above.
            viewHandle.Model = currentModel;
            viewHandle.Refresh();
            UpdateState();
            UpdateTags();
        }

        protected virtual void ProcessViews()
        {
        }

        protected virtual bool CreationChecker(TModel model)
        {
            return model != null;
        }

        protected virtual bool VisibiltyChecker(TModel model)
        {
            return !model.IsLocked() && !model.IsBlacklisted();
        }

        // The saved selection while it is shown, else the first location shown.
        protected virtual void AutoSelect()
        {
            TModel model = LoadCurrent();
            // When the saved location is missing or not shown, the first visible view is used.
            // With no visible view the selection becomes null.
            if (model == null || !viewList.Contains(Get(model)))
            {
                model = viewList.Count > 0 ? viewList[0].Model : null;
            }
            Select(model);
        }

        protected TModel LoadCurrent()
        {
            // Selected maps group ids to saved objects. A saved object of another type comes back
            // as null through the as cast.
            Base selected = null;
            Collection.GameData.Selected.TryGetValue(groupId, out selected);
            return selected as TModel;
        }

        protected void SaveCurrent(TModel model)
        {
            Collection.SetSelected(groupId, model);
        }

        public virtual void Add(TModel model)
        {
            // Looks up the pool item by TView's class name, so the prefab in the "views" pool must
            // carry that name.
            TView view = PoolManager.Pools["views"].Spawn(typeof(TView).Name, containerTransform).GetComponent<TView>();
            view.gameObject.SetActive(VisibiltyChecker(model));
            view.Init();
            view.Model = model;
            view.transform.localScale = Vector3.one;
            // Dictionary.Add throws on a model that already has a view. Reload checks ContainsKey
            // before calling here.
            modelToViewDictionary.Add(model, view);
            Add(view);
        }

        public virtual void Add(TView view)
        {
            if (!viewList.Contains(view))
            {
                viewList.Add(view);
            }
        }

        public virtual void Remove(TView view)
        {
            if (view == null)
            {
                return;
            }

            // The view is unmapped and loses its badge before despawning, so a reused view carries
            // no old model or badge.
            viewList.Remove(view);
            if (view.Model != null)
            {
                modelToViewDictionary.Remove(view.Model);
            }
            groupTagManager.RemoveTag(view);
            view.Clear();
            PoolManager.Pools["views"].Despawn(view.transform);
        }

        // Takes the location out of the game.
        public virtual void Remove(TModel model)
        {
            // The view is removed while it is still mapped, before the location leaves the
            // collection.
            Remove(Get(model));
            Collection.RemoveObject(model);
            if (currentModel == model)
            {
                // Clears only the field. The next Refresh sees null and picks a location through
                // AutoSelect.
                currentModel = null;
            }
        }

        public TView Get(TModel model)
        {
            TView view = null;
            if (model != null)
            {
                modelToViewDictionary.TryGetValue(model, out view);
            }
            return view;
        }

        public virtual void Select(TModel model)
        {
            currentModel = model;
            // The choice is saved on every call, null included. A location's IsNew flag is cleared
            // only while the dial is open, so a selection made with the dial closed keeps its
            // badge.
            SaveCurrent(model);
            if (model != null && isDialOpen)
            {
                model.IsNew = false;
            }

            viewHandle.Model = model;
            viewHandle.Refresh();
        }

        public virtual void Select(TView view)
        {
            if (view != null)
            {
                Select(view.Model);
            }
        }

        // Scrolls the dial to the location's view.
        public virtual void Focus(TModel model)
        {
            TView view = Get(model);
            if (view == null || containerTransform == null)
            {
                return;
            }
            Vector2 position = (view.transform as RectTransform).anchoredPosition;
            // Moves the container vertically so that the view's y lands at the container's origin.
            // For example, a view at y -300 puts the container at y 300. x stays unchanged.
            containerTransform.anchoredPosition = new Vector2(containerTransform.anchoredPosition.x, -position.y);
        }

        public virtual void Focus(TView view)
        {
            if (view != null)
            {
                Focus(view.Model);
            }
        }

        private void OnViewClick(TView view)
        {
            // Clicks on a view without a model, or on one the tutorial does not allow, are
            // ignored.
            if (view.Model == null || !Game.Instance.TutorialCanSelect(view.Model.Id))
            {
                return;
            }
            Select(view);
            Focus(view);
        }

        /// <summary>
        /// Puts a badge on every visible new location and one on the handle while any location is
        /// new and the dial is closed. Views left out of viewList are not visited here.
        /// </summary>
        public virtual void UpdateTags()
        {
            bool hasNew = false;
            foreach (TView view in viewList)
            {
                if (view.Model.IsNew)
                {
                    hasNew = true;
                    groupTagManager.AddTag(TagType.Normal, view, view.transform as RectTransform);
                }
                else
                {
                    groupTagManager.RemoveTag(view);
                }
            }

            if (hasNew && !isDialOpen)
            {
                handleTagManager.AddTag(TagType.Normal, null, handleTransform);
            }
            else
            {
                handleTagManager.RemoveTag(null);
            }
        }

        public void UpdateStatePublic()
        {
            UpdateState();
        }

        // The handle shows unless the camp is shown or the dial has nothing (and may not be empty).
        protected virtual void UpdateState()
        {
            // For example, with the camp view on, the handle hides whatever the list holds. With
            // an empty list and UseEmpty off, it hides too.
            bool show = !Game.Instance.CampViewEnabled && (useEmpty || viewList.Count > 0);
            // Without a change nothing happens, so repeated calls do not restart the handle
            // animations.
            if (show == handleShown)
            {
                return;
            }

            handleShown = show;
            if (!show)
            {
                // The dial closes before its handle goes, so it is not left open without a handle.
                // Close does nothing while the dial is shut or animating.
                Close();
            }

            // Coroutines need an active object. On an inactive one the handle is switched
            // directly, without animation.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(show ? OpenHandleAnimation() : CloseHandleAnimation());
            }
            else
            {
                viewHandle.gameObject.SetActive(show);
            }
        }

        protected virtual void Update()
        {
            // Tick runs at most once a second of game time, and only while Update runs.
            if (Time.time >= nextTick)
            {
                nextTick = Time.time + 1f;
                Tick();
            }
        }

        // Once a second: the current location's view follows its work.
        protected virtual void Tick()
        {
            if (CurrentView != null && CurrentView.isActiveAndEnabled)
            {
                CurrentView.Refresh();
            }
        }

        protected virtual void OnHandleDown(PointerEventData data)
        {
            // isAnimating keeps a press during an open or close from starting a second run. The
            // tutorial check uses the group id.
            if (isAnimating || !Game.Instance.TutorialCanOpen(groupId))
            {
                return;
            }

            if (isDialOpen)
            {
                Close();
            }
            else
            {
                StartCoroutine(OpenDial());
            }
        }

        protected virtual void OnNavigation(GameObject view)
        {
            // onBack passes the object being left, and the dial closes only when that object is
            // its own.
            if (view == gameObject)
            {
                Close();
            }
        }

        public void Close()
        {
            // Closing needs an open dial, no run in progress and an active object to host the
            // coroutine.
            if (isDialOpen && !isAnimating && gameObject.activeInHierarchy)
            {
                StartCoroutine(CloseDial());
            }
        }

        private IEnumerator OpenDial()
        {
            isAnimating = true;
            // Each step waits for the one before it, so a subclass's animation sees the state its
            // Start step set.
            yield return StartCoroutine(OpenDialStart());
            yield return StartCoroutine(OpenDialAnimation());
            yield return StartCoroutine(OpenDialEnd());
            isAnimating = false;
        }

        private IEnumerator CloseDial()
        {
            isAnimating = true;
            yield return StartCoroutine(CloseDialStart());
            yield return StartCoroutine(CloseDialAnimation());
            yield return StartCoroutine(CloseDialEnd());
            isAnimating = false;
        }

        protected virtual IEnumerator OpenHandleAnimation()
        {
            viewHandle.gameObject.SetActive(true);
            yield break;
        }

        protected virtual IEnumerator CloseHandleAnimation()
        {
            viewHandle.gameObject.SetActive(false);
            yield break;
        }

        protected virtual IEnumerator OpenDialStart()
        {
            isDialOpen = true;
            // Registering on navigation lets a back press reach OnNavigation and close the dial.
            // Navigation is told the dial is animating until OpenDialEnd.
            Game.Navigation.Add(gameObject);
            Game.Navigation.SetAnimating(gameObject, true);
            dialView.Refresh();
            yield break;
        }

        protected virtual IEnumerator OpenDialAnimation()
        {
            yield break;
        }

        protected virtual IEnumerator OpenDialEnd()
        {
            Game.Navigation.SetAnimating(gameObject, false);
            yield break;
        }

        protected virtual IEnumerator CloseDialStart()
        {
            Game.Navigation.SetAnimating(gameObject, true);
            yield break;
        }

        protected virtual IEnumerator CloseDialAnimation()
        {
            yield break;
        }

        protected virtual IEnumerator CloseDialEnd()
        {
            // isDialOpen is cleared before UpdateTags, so the handle's badge can come back once
            // the dial is shut.
            isDialOpen = false;
            Game.Navigation.Remove(gameObject);
            UpdateTags();
            yield break;
        }

        /// <summary>
        /// Both run their action on the first step of the iterator and then end, so nothing happens
        /// until the iterator is run.
        /// </summary>
        public IEnumerator SelectDelay(TModel model)
        {
            Select(model);
            yield break;
        }

        public IEnumerator FocusDelay(TModel model)
        {
            Focus(Get(model));
            yield break;
        }

        // A location used up: the dial refreshes once it has burnt away.
        public IEnumerator BurnDelay(float delay = 0f, float burn = 0f, float wait = 0f)
        {
            if (delay + burn > 0f)
            {
                // delay and burn are waited as one span. For example, 0.2 and 0.8 give one second
                // before Refresh, and then wait adds its own pause.
                yield return new WaitForSeconds(delay + burn);
            }

            Refresh();

            if (wait > 0f)
            {
                yield return new WaitForSeconds(wait);
            }
        }

        public IEnumerator CloseHandleForBurn(float delay, float wait)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }

            // Runs the handle's close animation inside this coroutine before the pause.
            yield return CloseHandleAnimation();

            if (wait > 0f)
            {
                yield return new WaitForSeconds(wait);
            }

            // Setting handleShown to false makes UpdateState decide afresh. If the dial still has
            // locations, the handle opens again; otherwise it stays hidden.
            handleShown = false;
            UpdateState();
        }

        public virtual void PlaySoundComplete()
        {
            AudioController.Play("task_complete");
        }
    }
}
