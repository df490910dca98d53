/*
 * Runs the main scene as a singleton component. Begin loads each manager and view, wires the drag
 * and navigation listeners, and starts a coroutine that waits for a PlayFab login and server time,
 * or falls back to local time. That coroutine then calls ContinueGame, which marks the game ready
 * and starts a once-per-second work tick. Dragging a person card away from its home and releasing
 * it in one of four screen directions assigns the current person to the explore, forage, labor or
 * build location on show. Saves run synchronously on pause and quit, and otherwise as a scheduled
 * background task that also uploads to PlayFab, with the static IsLoaded, IsReady and IsSaving
 * flags gating Update, the tick and saving.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using System.IO;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;
using System;
using DG.Tweening;
using CielaSpike;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using DriftwoodIsland.Tutorial;

namespace DriftwoodIsland
{
	/// <summary>
	/// Holds the serialized references to the main views and exposes them through static properties
	/// that read the instance set in Awake, so those properties only work once Awake has run.
	/// </summary>
	[Serializable]
	public class Game : MonoBehaviour 
    {
        public string userId;

        public string sessionId;

        /// <summary>
        /// Backing store for PlayfabId; the property setter both assigns it and persists it.
        /// </summary>
        private string _playfabId;

        /// <summary>
        /// When true, the targetFPS setter pins the frame rate at 60 and returns without looking at
        /// the requested level.
        /// </summary>
        [SerializeField]
        private bool _use60fps;

        /// <summary>
        /// Set by HideHandles and cleared by ShowHandles, in both cases before the four dial views
        /// have UpdateStatePublic called on them.
        /// </summary>
        public bool CampViewEnabled = false;

        public string PlayfabId
        {
            get
            {
                return _playfabId;
            }

            set
            {
                _playfabId = value;
                // Every assignment also writes the id to PlayerPrefs under "playfabId", so the
                // value is stored for later sessions, not just held in memory.
                PlayerPrefs.SetString("playfabId", _playfabId);
            }
        }

        /// <summary>
        /// Assigned in Awake; every static view accessor below dereferences it, so reading one
        /// before Awake runs throws a NullReferenceException.
        /// </summary>
        private static Game instance;
        public static Game Instance
        {
            get
            {
                return instance;
            }
        }

        [SerializeField]
        private RectTransform main;

        [SerializeField]
        private PartsListView partsView;

        [SerializeField]
        private ExploreMapView exploreView;

        [SerializeField]
        private ForageDialView forageView;

        [SerializeField]
        private BuildDialView buildView;

        [SerializeField]
        private LaborDialView laborView;

        [SerializeField]
        private ResourceListView resourcesView;

        [SerializeField]
        private BubbleManagerView bubbleView;

        [SerializeField]
        private PeopleView peopleView;

        [SerializeField]
        private CampView campView;

        [SerializeField]
        private ShopView shopView;

        [SerializeField]
        private PopupManagerView popupView;

        [SerializeField]
        private RehabView rehabView;

        [SerializeField]
        private DriftwoodIsland.Tutorial.TutorialView tutorialView;

        [SerializeField]
        private DialogNewCharacterUnlocked dialogNewCharacterUnlocked;

        /// <summary>
        /// Each accessor returns a serialized field of the singleton, letting other code reach a
        /// view without holding a Game reference.
        /// </summary>
        public static RectTransform MainView { get { return instance.main; } }

        public static PartsListView PartsView { get { return instance.partsView; } }

        public static ExploreMapView ExploreView { get { return instance.exploreView; } }

        public static ForageDialView ForageView { get { return instance.forageView; } }

        public static BuildDialView BuildView { get { return instance.buildView; } }

        public static LaborDialView LaborView { get { return instance.laborView; } }

        public static ResourceListView ResourcesView { get { return instance.resourcesView; } }

        public static BubbleManagerView BubbleView { get { return instance.bubbleView; } }

        public static PeopleView PeopleView { get { return instance.peopleView; } }

        public static CampView CampView { get { return instance.campView; } }

        public static ShopView ShopView { get { return instance.shopView; } }

        public static PopupManagerView PopupView { get { return instance.popupView; } }

        public static RehabView RehabView { get { return instance.rehabView; } }

        public static DriftwoodIsland.Tutorial.TutorialView Tutorial { get { return instance.tutorialView; } }

        /// <summary>
        /// Not stored on Game; this forwards to GameNavigation's own singleton.
        /// </summary>
        public static GameNavigation Navigation { get { return GameNavigation.Instance; } }

        public static DialogNewCharacterUnlocked DialogNewCharacterUnlocked 
        { 
            get
            { 
                return instance.dialogNewCharacterUnlocked; 
            } 
        }

        /// <summary>
        /// Prefers the cookbook version tag, then the A/B gem cost value, then null; an empty
        /// string counts as missing at both steps.
        /// </summary>
        public string Tag
        {
            get
            {
                if (!String.IsNullOrEmpty(Collection.GameData.CookBookVersion.Tag))
                {
                    return Collection.GameData.CookBookVersion.Tag;
                }
                if (!String.IsNullOrEmpty(Collection.Instance.abTest_GemCost))
                {
                    return Collection.Instance.abTest_GemCost;
                }
                return null;
            }
        }

        /// <summary>
        /// Set while a save is running; Save returns early, and SaveAsync, CheckIsReady and Tick
        /// skip their work while it is true.
        /// </summary>
        private static bool _isSaving = false;
        public static bool IsSaving { get { return _isSaving; } }

        private static bool _isReady = false;
        /// <summary>
        /// True only after Begin has set _isLoaded and ContinueGame has set _isReady;
        /// InvalidateServerTime clears _isReady on pause, so this stays false until the next server
        /// time check finishes.
        /// </summary>
        public static bool IsReady { get { return _isLoaded && _isReady; } }

        private static bool _isLoaded = false;
        public static bool IsLoaded { get { return _isLoaded; } }

        // where each person last worked (location group), by person id
        public static Dictionary<string, string> peopleLocations = new Dictionary<string, string>();

		/// <summary>
		/// Invoked with true when ContinueGame finishes and with false when a reachability change
		/// restarts the server time check.
		/// </summary>
		public static GameChangedEvent OnGameChanged = new GameChangedEvent();
        
		[SerializeField]
		private Camera mainCamera;

        [SerializeField]
        private DialogCanvas dialogCanvas;

        /// <summary>
        /// Null until a camera is assigned; the getter then reports mainCamera.
        /// </summary>
        private Camera _currentCamera;

        public Camera CurrentCamera
        {
            get
            {
                return _currentCamera == null ? mainCamera : _currentCamera;
            }

            // Disables whichever camera is active (the main one if none is set), enables the new
            // one, with null meaning main, and then refreshes the dialog canvas. Only one of the
            // two is left enabled.
            set
            {
                if (_currentCamera != null)
                {
                    _currentCamera.enabled = false;
                }
                else
                {
                    mainCamera.enabled = false;
                }

                if (value == null)
                {
                    _currentCamera = mainCamera;
                }
                else
                {
                    _currentCamera = value;
                }
                _currentCamera.enabled = true;
                dialogCanvas.UpdateVisibility();
            }
        }

        [SerializeField]
        CampViewReminderController campViewReminderController;

        [SerializeField]
        GameObject closeCampViewButton;

        /// <summary>
        /// Static fields keep their values across scene loads in Unity, so the ready and loaded
        /// flags are reset here. Assigning targetFPS goes through its setter, which writes the
        /// frame rate again.
        /// </summary>
        public void Awake()
        {
            Application.targetFrameRate = 60;
            _isReady = false;
            _isLoaded = false;
            lastSavedTime = DateTime.UtcNow;
            instance = this;
            Localization.Init();
            targetFPS = TargetFPS.HIGH;

            // Starts DOTween with tween recycling and safe mode on and verbose logging. The 1.2
            // overshoot default shapes Back eases such as the InOutBack scale tweens used when
            // cards are picked up and released.
            DG.Tweening.DOTween.Init(true, true, DG.Tweening.LogBehaviour.Verbose);
            DG.Tweening.DOTween.defaultEaseOvershootOrAmplitude = 1.2f;

            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            // A reachability change runs HandleInternetReachability, which may restart the server
            // time coroutine.
            Hourglass.onInternetReachabiliyChange.AddListener(HandleInternetReachability);

            Screen.fullScreen = true;
        }

        // used by UI and touch input to ensure all scale comparisons work properly
        public static float viewScaleCorrection
        {
            // Example: a 1242-pixel screen with a 540-wide main view gives s = 2.3, rounded to 2,
            // so 2 / 2.3 ≈ 0.87 is returned. Without an instance the result is 1.
            get
            {
                if (instance == null)
                    return 1;
                var s = Screen.width / instance.main.sizeDelta.x;
                return Mathf.Round(s) / s;
            }
        }
        
        /// <summary>
        /// Stored level; LOW and HIGH, like the _use60fps override, both set
        /// Application.targetFrameRate to 60, and the != checks skip rewriting an unchanged value.
        /// </summary>
        private TargetFPS _targetFPS = TargetFPS.LOW;
        public TargetFPS targetFPS
        {
            get
            {
                return _targetFPS;
            }
            set
            {
                _targetFPS = value;
                if (_use60fps)
                {
                    if (Application.targetFrameRate != 60)
                        Application.targetFrameRate = 60;
                    return;
                }
                switch (_targetFPS)
                {
                    case TargetFPS.LOW:
                        if (Application.targetFrameRate != 60)
                            Application.targetFrameRate = 60;
                        break;
                    case TargetFPS.HIGH:
                        if (Application.targetFrameRate != 60)
                            Application.targetFrameRate = 60;
                        break;
                }
            }
        }

        /// <summary>
        /// Order matters: views load before listeners are attached, and _isLoaded is set before the
        /// server time coroutine starts, because IsServerTimeAvailable needs IsLoaded. Any running
        /// enforcer is stopped first so only one runs. The game is not ready until that coroutine
        /// reaches ContinueGame.
        /// </summary>
        public void Begin()
        {
            AchievementManager.Init();
            Load();
            RegisterListeners();
            Notifications.CancelAllLocalNotifications();
            Notifications.ClearAllNotifications();
            AudioController.PlayMusicPlaylist();
            _isLoaded = true;
            if (serverTimeEnforcer != null)
            {
                StopCoroutine(serverTimeEnforcer);
                serverTimeEnforcer = null;
            }
            serverTimeEnforcer = StartCoroutine(ServerTimeEnforcer());
        }

        /// <summary>
        /// Runs at the end of every ServerTimeEnforcer pass, including after each resume. Removing
        /// Tick before adding it keeps a single registration on OnPeopleCleared, and restarting the
        /// updates replaces any earlier seconds coroutine.
        /// </summary>
        private void ContinueGame()
        {
            PeopleView.OnPeopleCleared.RemoveListener(Tick);
            PeopleView.OnPeopleCleared.AddListener(Tick);
            Work.InitLabor();
            StopUpdates();
            StartUpdates();
            _isReady = true;
            OnGameChanged.Invoke(true);
            Refresh();
            Loader.Hide();
        }

        /// <summary>
        /// Loads the shop, logbook and build managers first, then each serialized view in turn.
        /// </summary>
        private void Load()
        {
            ShopManager.instance.Load();
            LogbookView.instance.Load();
            BuildManager.Instance.Load();
            resourcesView.Load();
            peopleView.Load();
            exploreView.Load();
            forageView.Load();
            buildView.Load();
            laborView.Load();
            campView.Load();
            shopView.Load();
            rehabView.Load();
            partsView.Load();
        }

        /// <summary>
        /// Routes the people view's pointer events to the drag handlers below, back navigation to
        /// OnNavigation, and the tutorial skip button to cancelling the tutorial.
        /// </summary>
        private void RegisterListeners()
        {
            peopleView.onDown.AddListener(OnPeopleDown);
			peopleView.onUp.AddListener(OnPeopleUp);
			peopleView.onDrag.AddListener(OnPeopleDrag);
            peopleView.onPersonChange.AddListener(OnPeopleChange);
            peopleView.OnPeopleCleared.AddListener(OnPeopleCleared);
            Navigation.onBack.AddListener(OnNavigation);
            tutorialView.skipButton.onClick.AddListener(() => tutorialView.Cancel());
        }

        [HeaderAttribute("People Assignment Settings")]
        [SerializeField]
        private float dragThreshold = 50.0f;

        /// <summary>
        /// Scale the card tweens to when picked up; on release it tweens back to 1.
        /// </summary>
        private float peopleScale = 1.0f;

        public void NewGame(GameData gameData)
        {
        }

        public void TestNavigation()
        {
			Navigation.Back ();
        }

        /// <summary>
        /// A null view from back navigation leads to Application.Quit, though the method keeps
        /// running after that call. When the navigation stack is empty, the top person view is
        /// refreshed.
        /// </summary>
        protected void OnNavigation(GameObject view)
        {
            if (view == null)
            {
                Application.Quit();
            }
            if (Navigation.Count == 0 && peopleView.topView != null)
            {
                peopleView.topView.Refresh();
            }
        }

        /// <summary>
        /// Grab offset between the pointer and the card, in the card parent's local space, so
        /// dragging keeps the same point of the card under the pointer.
        /// </summary>
        private Vector2 start;
		private Vector2 current;
		/// <summary>
		/// Set when each save starts; SaveAsync uses it to clear an _isSaving flag left standing
		/// for more than 3 seconds.
		/// </summary>
		private DateTime lastSavedTime;

        /// <summary>
        /// Starts a drag. It cancels any other card still being dragged, records the grab offset,
        /// scales the card up, shows the four handle titles and removes every bubble, then makes
        /// this card the one LateUpdate samples.
        /// </summary>
        private void OnPeopleDown(PointerEventData data, PersonView VIEW)
        {
            if (VIEW == null)
            {
                return;
            }

            VIEW.dragVelocity = Vector3.zero;

            if (dragCard != null)
            {
                CancelDrag();
            }


            targetFPS = TargetFPS.HIGH;

            // Subtracting the card's local position turns the pointer point into an offset, so the
            // first drag frame does not jump the card's centre to the pointer.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(VIEW.transform.parent as RectTransform, data.position, Camera.allCameras[0], out start);
            start -= (Vector2)VIEW.transform.localPosition;
            ClearSamples();
            dragEase = false;

            // DOKill(false) stops running tweens without completing them, so the scale-up starts
            // from the card's current scale.
            VIEW.transform.DOKill(false);
            VIEW.transform.DOScale(new Vector3(peopleScale, peopleScale, 1), 0.3f).SetEase(Ease.InOutBack);

            peopleView.ShowBottomCard = true;

            (forageView.HandleView as ForageHandleView).ShowHandleTitle();
            (exploreView.HandleView as ExploreHandleView).ShowHandleTitle();
            (buildView.HandleView as BuildHandleView).ShowHandleTitle();
            (laborView.HandleView as LaborHandleView).ShowHandleTitle();

            BubbleView.RemoveAllBubbles();

            dragCard = VIEW;
        }

		/// <summary>
		/// Moves the card under the pointer and, once it is past dragThreshold, marks the location
		/// in the chosen direction as the potential drop and shows the hover on that handle only.
		/// </summary>
		private void OnPeopleDrag(PointerEventData data, PersonView VIEW)
		{
			if (VIEW == null)
			{
				return;
			}
			
			RectTransformUtility.ScreenPointToLocalPointInRectangle(peopleView.CurrentView.transform.parent as RectTransform, data.position, Camera.allCameras[0], out current);
			VIEW.transform.localPosition = current - start;
            
            Transform card = VIEW.transform;
            Transform home = peopleView.transform;
            // Measured in world space between the people view and the card, so a short drag near
            // home shows no target.
            float dist = Vector3.Distance(home.position, card.position);
            if (dist >= dragThreshold)
            {
                Rect screenRect = (peopleView.canvas.transform as RectTransform).rect;

                // homeAngle splits the circle into four sectors. With home at the origin and a
                // 1000 by 2000 canvas rect it is atan2(2000, 1000) ≈ 63.4°, so up and down each
                // span ±26.6° and left and right each span ±63.4°, 360° in total.
                float homeAngle = Mathf.Atan2(home.position.y + screenRect.height, home.position.x + screenRect.width) * Mathf.Rad2Deg;
                float angle = Mathf.Atan2(home.position.y - card.position.y, home.position.x - card.position.x) * Mathf.Rad2Deg;
                // angle points from the card back to home, so an angle near -90 means the card is
                // above home; that sector selects the explore location.
                if (Mathf.Abs(Mathf.DeltaAngle(angle, -90)) < 90 - homeAngle)
                {
                    VIEW.SetPotentialDrop(ExploreView.CurrentModel);

                    ExploreView.HandleView.OnPersonCardHover(VIEW.CharacterView.Person);
                    BuildView.HandleView.OnPersonCardHover(null);
                    ForageView.HandleView.OnPersonCardHover(null);
                    LaborView.HandleView.OnPersonCardHover(null);
                }
                else if(Mathf.Abs(Mathf.DeltaAngle(angle, 0)) <= homeAngle)
                {
                    // An angle near 0 means home lies to the card's right, so the card was pulled
                    // left; that selects forage.
                    VIEW.SetPotentialDrop(ForageView.CurrentModel);

                    ForageView.HandleView.OnPersonCardHover(VIEW.CharacterView.Person);
                    ExploreView.HandleView.OnPersonCardHover(null);
                    BuildView.HandleView.OnPersonCardHover(null);
                    LaborView.HandleView.OnPersonCardHover(null);
                }
                else if (Mathf.Abs(Mathf.DeltaAngle(angle, 180)) <= homeAngle)
                {
                    // An angle near 180 means the card was pulled right of home; that selects
                    // labor.
                    VIEW.SetPotentialDrop(LaborView.CurrentModel);

                    ExploreView.HandleView.OnPersonCardHover(null);
                    BuildView.HandleView.OnPersonCardHover(null);
                    ForageView.HandleView.OnPersonCardHover(null);
                    LaborView.HandleView.OnPersonCardHover(VIEW.CharacterView.Person);
                }
                else if (Mathf.Abs(Mathf.DeltaAngle(angle, 90)) < 90 - homeAngle)
                {
                    // An angle near 90 means the card is below home; that selects build.
                    VIEW.SetPotentialDrop(BuildView.CurrentModel);

                    BuildView.HandleView.OnPersonCardHover(VIEW.CharacterView.Person);
                    ExploreView.HandleView.OnPersonCardHover(null);
                    ForageView.HandleView.OnPersonCardHover(null);
                    LaborView.HandleView.OnPersonCardHover(null);
                }
                else
                {
                    // When homeAngle is between 0 and 90 the four sectors cover the full circle,
                    // so this branch is reached only on the strict bounds of the vertical sectors.
                    VIEW.SetPotentialDrop(null);

                    ExploreView.HandleView.OnPersonCardHover(null);
                    BuildView.HandleView.OnPersonCardHover(null);
                    ForageView.HandleView.OnPersonCardHover(null);
                    LaborView.HandleView.OnPersonCardHover(null);
                }
            }
            else
            {
                // Inside the threshold no location is a target and every handle's hover is
                // cleared.
                VIEW.SetPotentialDrop(null);

                ExploreView.HandleView.OnPersonCardHover(null);
                BuildView.HandleView.OnPersonCardHover(null);
                ForageView.HandleView.OnPersonCardHover(null);
                LaborView.HandleView.OnPersonCardHover(null);
            }

		}

        /// <summary>
        /// When a different card becomes current during a drag, the old card is snapped home
        /// instead of being left mid-drag.
        /// </summary>
        private void OnPeopleChange(PointerEventData data, PersonView VIEW)
        {
            if (dragCard != null && dragCard != VIEW)
            {
                CancelDrag();
            }
        }

        /// <summary>
        /// Fires when the people view reports no people left, showing the camp view reminder.
        /// </summary>
        private void OnPeopleCleared()
        {
            campViewReminderController.ShowReminder();
        }

        /// <summary>
        /// Snaps the card straight to its home position with no easing, clears the samples and
        /// drops the frame rate target. It is safe to call with no card dragged.
        /// </summary>
        private void CancelDrag()
        {
            dragEase = false;
            if (dragCard != null)
            {
                dragCard.SetPotentialDrop(null);
                dragCard.transform.localPosition = Vector3.zero;
                peopleView.groupControls.transform.SetAsLastSibling();
                dragCard = null;
            }
            ClearSamples();
            targetFPS = TargetFPS.LOW;

        }

        /// <summary>
        /// Ends a drag. It clears hovers and titles, then uses the same direction sectors as
        /// OnPeopleDrag to try an assignment. On success the card is dropped; otherwise LateUpdate
        /// eases it back using the release velocity.
        /// </summary>
        private void OnPeopleUp(PointerEventData data, PersonView VIEW)
        {
            if (VIEW == null)
            {
                return;
            }

            Transform card = VIEW.transform;
            Transform home = peopleView.transform;
            // The potential drop is cleared before the assignment test, so the card shows no
            // target whatever happens next.
            VIEW.SetPotentialDrop(null);

            (forageView.HandleView as ForageHandleView).HideHandleTitle();
            (exploreView.HandleView as ExploreHandleView).HideHandleTitle();
            (buildView.HandleView as BuildHandleView).HideHandleTitle();
            (laborView.HandleView as LaborHandleView).HideHandleTitle();

            ExploreView.HandleView.OnPersonCardHover(null);
            BuildView.HandleView.OnPersonCardHover(null);
            ForageView.HandleView.OnPersonCardHover(null);
            LaborView.HandleView.OnPersonCardHover(null);

            dragEase = false;
            card.DOKill(false);
            card.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.InOutBack);

            bool done = false;

            float dist = Vector3.Distance(home.position, card.position);
            if (dist >= dragThreshold)
            {

                Rect screenRect = (peopleView.canvas.transform as RectTransform).rect;

                float homeAngle = Mathf.Atan2(home.position.y + screenRect.height, home.position.x + screenRect.width) * Mathf.Rad2Deg;
                float angle = Mathf.Atan2(home.position.y - card.position.y, home.position.x - card.position.x) * Mathf.Rad2Deg;
                // Same sector tests as OnPeopleDrag. The assignment uses PeopleView.CurrentModel,
                // not the released card's own person.
                if (Mathf.Abs(Mathf.DeltaAngle(angle, -90)) < 90 - homeAngle)
                {
                    // CanAssign decides success. DOComplete then jumps the scale tween to its end,
                    // so the card is at full size before Assign changes the model.
                    done = LocationManager<Explore>.Instance.CanAssign(ExploreView.CurrentModel, PeopleView.CurrentModel);
                    if (done)
                    {
                        card.DOComplete(false);
                        LocationManager<Explore>.Instance.Assign(ExploreView.CurrentModel, PeopleView.CurrentModel);
                    }   
                }
                else if (Mathf.Abs(Mathf.DeltaAngle(angle, 0)) <= homeAngle)
                {
                    done = ForageManager.Instance.CanAssign(ForageView.CurrentModel, PeopleView.CurrentModel);
                    if (done)
                    {
                        card.DOComplete(false);
                        ForageManager.Instance.Assign(ForageView.CurrentModel, PeopleView.CurrentModel);
                    }
                }
                else if (Mathf.Abs(Mathf.DeltaAngle(angle, 180)) <= homeAngle)
                {
                    done = LaborManager.Instance.CanAssign(LaborView.CurrentModel, PeopleView.CurrentModel);
                    if (done)
                    {
                        card.DOComplete(false);
                        LaborManager.Instance.Assign(LaborView.CurrentModel, PeopleView.CurrentModel);
                    }
                }
                else if (Mathf.Abs(Mathf.DeltaAngle(angle, 90)) < 90 - homeAngle)
                {
                    done = BuildManager.Instance.CanAssign(BuildView.CurrentModel, PeopleView.CurrentModel);
                    if (done)
                    {
                        card.DOComplete(false);
                        BuildManager.Instance.Assign(BuildView.CurrentModel, PeopleView.CurrentModel);       
                    }
                }
            }


            // Velocity comes from the oldest and newest of up to 10 samples, scaled by 1.2.
            // Example: 30 units in 0.1 s gives 300 units/s, so 360 is used. Fewer than two samples
            // give zero.
            if (samples.Count < 2)
            {
                VIEW.dragVelocity = Vector3.zero;
            }
            else
            {
                VIEW.dragVelocity = ((samples.Last.Value.position - samples.First.Value.position) / (samples.Last.Value.time - samples.First.Value.time)) * 1.2f;
            }

            // The release failed, so dragEase hands the card to LateUpdate's SmoothDamp, which
            // pulls it back to zero starting from the velocity just computed.
            if (!done)
            {
                dragEase = true;
                card.DOKill(false);
                card.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.InOutBack);
            }
            else
            {
                // The release succeeded, so the card is dropped at once and no easing runs.
                dragEase = false;
                OnPeopleDrop();
            }
        }
        
        /// <summary>
        /// True while LateUpdate pulls a released card home; sampling stops while it is set.
        /// </summary>
        private bool dragEase;

        private void ClearSamples()
        {
            samples.Clear();
        }

        /// <summary>
        /// One drag sample: the card's local position and Time.realtimeSinceStartup when it was
        /// taken.
        /// </summary>
        private struct PositionTime
        {
            public Vector3 position;
            public float time;
        }

        /// <summary>
        /// Rolling window of the most recent drag samples, capped at 10 by AddSample.
        /// </summary>
        private LinkedList<PositionTime> samples = new LinkedList<PositionTime>();
        /// <summary>
        /// Card being dragged or eased home; null when no drag is active, which makes LateUpdate
        /// return early.
        /// </summary>
        private PersonView dragCard;

        /// <summary>
        /// Appends a timestamped position and trims from the front, so the 11th sample pushes out
        /// the oldest one.
        /// </summary>
        private void AddSample(Vector3 pos)
        {
            samples.AddLast(new PositionTime() { position = pos, time = Time.realtimeSinceStartup });

            while (samples.Count > 10)
            {
                samples.RemoveFirst();
            }
        }

        /// <summary>
        /// Runs each frame after Update. A held card is sampled for the release velocity; a
        /// released card is eased home.
        /// </summary>
        private void LateUpdate()
        {
            if (dragCard == null)
            {
                return;
            }

            if (dragEase)
            {
                // SmoothDamp with a 0.2 s smooth time updates dragVelocity in place. Once its
                // magnitude drops under 2, the card snaps to zero and the drag state is reset.
                dragCard.transform.localPosition = Vector3.SmoothDamp(dragCard.transform.localPosition, Vector3.zero, ref dragCard.dragVelocity, 0.2f);
                if (dragCard.dragVelocity.magnitude < 2.0f)
                {
                    dragEase = false;
                    dragCard.transform.localPosition = Vector3.zero;
                    dragCard = null;
                    ClearSamples();
                    targetFPS = TargetFPS.LOW;
                    PeopleView.ShowBottomCard = false;
                }
            }
            else if (dragCard != null)
            {
                // Samples are taken only while the card is held, since easing clears dragEase
                // before this branch can run.
                AddSample(dragCard.transform.localPosition);
            }
        }

        /// <summary>
        /// Clears the drag after a successful assignment and restores the sibling order, so the
        /// current person view and then the group controls are drawn on top.
        /// </summary>
        private void OnPeopleDrop()
        {
            targetFPS = TargetFPS.LOW;
            dragCard = null;

            if (peopleView.CurrentView != null)
            {
                peopleView.CurrentView.transform.SetAsLastSibling();
            }
            peopleView.groupControls.transform.SetAsLastSibling();
            PeopleView.ShowBottomCard = false;
        }

        /// <summary>
        /// Needs a tutorial view as well as an enabled tutorial in Collection. Without both, the
        /// gates below impose no limits.
        /// </summary>
        public bool IsTutorialActive
		{
			get 
			{
				return Tutorial != null && Collection.Tutorial != null && Collection.Tutorial.Enabled;
			}
		}

		/// <summary>
		/// With no active tutorial every id can be selected; otherwise the tutorial view decides.
		/// </summary>
		public bool TutorialCanSelect(string ID)
		{
			if(!IsTutorialActive)
			{
				return true;
			}
			return Tutorial.CanSelect(ID);
		}

		/// <summary>
		/// With no active tutorial nothing forces a pick within the group, so the result is false.
		/// </summary>
		public bool TutorialMustSelectInGroup(string GROUP)
		{
			if(!IsTutorialActive)
			{
				return false;
			}
			return Tutorial.MustSelectInGroup(GROUP);
		}
        
		/// <summary>
		/// Opening is always allowed outside an active tutorial.
		/// </summary>
		public bool TutorialCanOpen(string ID)
		{
			if(!IsTutorialActive)
			{
				return true;
			}
			return Tutorial.CanOpen(ID);
		}
        
		/// <summary>
		/// Deploying any person to any location is allowed outside an active tutorial.
		/// </summary>
		public bool TutorialCanDeploy(Location location, Person person)
		{
			if(!IsTutorialActive)
			{
				return true;
			}
			return Tutorial.CanDeploy(location, person);
		}

        /// <summary>
        /// Saves synchronously with pause set to true, since Save only writes in that mode.
        /// </summary>
        public void OnApplicationQuit()
        {
			Save(true);
        }
        
        /// <summary>
        /// Keeps a running enforcer when Hourglass can still check. Otherwise it restarts the
        /// server time coroutine and tells listeners with false.
        /// </summary>
        private void HandleInternetReachability()
        {
            if (serverTimeEnforcer != null && Hourglass.CanCheck)
            {
                return;
            }

            if (serverTimeEnforcer != null)
            {
                StopCoroutine(serverTimeEnforcer);
                serverTimeEnforcer = null;
            }
            serverTimeEnforcer = StartCoroutine(ServerTimeEnforcer());
            OnGameChanged.Invoke(false);
        }

        /// <summary>
        /// Handle to the running ServerTimeEnforcer; it is set back to null when the coroutine
        /// finishes, so null means none is running.
        /// </summary>
        private Coroutine serverTimeEnforcer;

        /// <summary>
        /// Waits for both social connections to exist. It then uses server time after a PlayFab
        /// login, or local UTC time if there is no login, and calls ContinueGame either way, so the
        /// game becomes ready on both paths.
        /// </summary>
        private IEnumerator ServerTimeEnforcer()
        {
            yield return new WaitUntil(() => { return SocialManager.GetConnection<PlayfabConnection>() != null && SocialManager.GetConnection<FacebookConnection>() != null; });

            PlayfabConnection connection = SocialManager.GetConnection<PlayfabConnection>();

            // Only when a check is possible and PlayFab is not logged in does it start the
            // Facebook connection's init and wait for a login or a finished time check.
            if (connection != null && Hourglass.CanCheck && !connection.IsLoggedIn)
            {
                FacebookConnection fbConnection = SocialManager.GetConnection<FacebookConnection>();
                if (fbConnection != null)
                {
                    fbConnection.OnFacebookInit();
                }

                yield return new WaitUntil(() => { return connection.IsLoggedIn || Hourglass.IsChecked; });
            }

            if (connection != null && connection.IsLoggedIn)
            {
                // Requests server time and waits until IsServerTimeAvailable reports the game
                // loaded and Hourglass checked.
                connection.GetTime();
                yield return new WaitUntil(IsServerTimeAvailable);
                ContinueGame();
            }
            else
            {
                // With no login, Hourglass is told to use the current UTC time instead of server
                // time.
                Hourglass.EnforceServerTime(false, DateTime.UtcNow);
                ContinueGame();
            }

            // Clearing the handle lets Begin, resume and reachability changes know no enforcer is
            // running.
            serverTimeEnforcer = null;
        }

        private void IgnoreServerTime()
        {

            Hourglass.EnforceServerTime(true, DateTime.UtcNow);
            OnGameChanged.Invoke(true);
        }
        
        /// <summary>
        /// Clearing _isReady makes IsReady false, which stops Update's work and the per-second tick
        /// until ContinueGame runs again.
        /// </summary>
        private void InvalidateServerTime()
        {
            _isReady = false;
            Hourglass.Invalidate();
        }

        /// <summary>
        /// Wait condition for the logged-in path: the game must be loaded and Hourglass checked.
        /// </summary>
        private bool IsServerTimeAvailable()
        {
            return IsLoaded && Hourglass.IsChecked;
        }

        /// <summary>
        /// On pause it detaches Tick, invalidates server time, saves synchronously and stops the
        /// per-second updates. On resume it clears notifications, restarts the server time
        /// coroutine and restarts updates. Those updates then wait in CheckIsReady until
        /// ContinueGame sets the game ready.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                PeopleView.OnPeopleCleared.RemoveListener(Tick);
                InvalidateServerTime();
                // Saving after InvalidateServerTime still works because Save does not check
                // IsReady.
                Save(pause);
            }
            else if (Notifications.IsInited)
            {
                Notifications.ClearAllNotifications();
                Notifications.CancelAllLocalNotifications();
            }

            if (pause)
            {
                StopUpdates();
            }
            else
            {
                // Any earlier enforcer is stopped so only the new one runs.
                if (serverTimeEnforcer != null)
                {
                    StopCoroutine(serverTimeEnforcer);
                }
                serverTimeEnforcer = StartCoroutine(ServerTimeEnforcer());
                StartUpdates();
            }

            if (!pause && IsReady && ExploreView.CurrentModel != null)
            {
                ExploreView.Focus(ExploreView.CurrentModel);
            }
        }

        /// <summary>
        /// Regaining focus refocuses the explore map on its current location once the game is
        /// ready.
        /// </summary>
        private void OnApplicationFocus(bool focusStatus)
        {
            if (focusStatus && IsReady && ExploreView.CurrentModel != null)
            {
                ExploreView.Focus(ExploreView.CurrentModel);
            }
        }

        /// <summary>
        /// Synchronous save. It writes only when pause is true and game data is loaded; with pause
        /// false it does nothing past the IsSaving check. Everything runs within this call.
        /// </summary>
        public void Save(bool pause)
        {
            // Notifications are registered on pause even when the save itself is skipped because
            // another save is running.
            if (pause && Notifications.IsInited)
            {
                Notifications.RegisterNotifications();
            }
            if (IsSaving)
            {
                return;
            }

            if (pause && Collection.IsGameDataLoaded)
            {
                _isSaving = true;
                lastSavedTime = DateTime.UtcNow;

                // The garden, pirate, hunt, damsel and temple managers save their own state first,
                // before GetGameData is read.
                if(DialogGarden.instance != null)
                {
                    DialogGarden.instance.Save();
                }

                if (DialogGardenWinter.instance != null)
                {
                    DialogGardenWinter.instance.Save();
                }

                if (PirateManager.instance != null)
                {
                    PirateManager.instance.Save();
                }

				if (HuntManager.instance != null)
				{
					HuntManager.instance.Save();
				}

				if (DamselManager.instance != null)
				{
					DamselManager.instance.Save();
				}

				if (TempleManager.instance != null)
				{
					TempleManager.instance.Save();
				}

                byte[] byteData = null;
                GameData gd = null;

                // A failure while building the game data is logged and leaves gd null, which skips
                // the write.
                try
                {
                    gd = Collection.GetGameData();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    gd = null;
                }

                // Only data that passes IsGameDataValid is prepared with BeforeSerialize and
                // serialized; a serializer exception also leaves byteData null.
                if (gd != null && Collection.SaveLoad.IsGameDataValid(gd))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        Collection.Factory.BeforeSerialize(gd);
                        try
                        {
                            Collection.SaveLoad.Serializer.Serialize(ms, gd);
                            byteData = ms.ToArray();
                        }
                        catch
                        {
                            byteData = null;
                        }
                    }
                }

                // Nothing is written when serialization produced no bytes, so a failed or empty
                // result never reaches SaveGame.
                if (byteData != null && byteData.Length > 0)
                {
                    Collection.SaveLoad.SaveGame(byteData, null);
                }

                // The flag is cleared before error reporting, so a logging failure cannot leave
                // saves blocked.
                _isSaving = false;

                // Any error message from SaveLoad is sent to the Crashlytics log and then cleared,
                // so it is reported only once.
                if (!String.IsNullOrEmpty(Collection.SaveLoad.errorMessage))
                {

                    Fabric.Crashlytics.Crashlytics.Log (Collection.SaveLoad.errorMessage);
                    Collection.SaveLoad.errorMessage = null;
                }
            }
        }

        /// <summary>
        /// Starts a background save when Update sees a scheduled save. A flag still set more than 3
        /// s after the last save started is cleared first. Example: a save that began 3.5 s ago and
        /// never finished no longer blocks this one.
        /// </summary>
        private void SaveAsync()
        {
            if (_isSaving)
            {
                if (DateTime.UtcNow.Subtract(lastSavedTime).TotalSeconds > 3)
                {
                    _isSaving = false;
                }
            }
            // When any gate fails, _scheduleSaving stays set, so Update calls this again on the
            // next frame.
            if (!IsLoaded || !IsReady || IsSaving || !Hourglass.IsChecked)
            {
                return;
            }

            if (Collection.IsGameDataLoaded)
            {
                _isSaving = true;
                lastSavedTime = DateTime.UtcNow;
                // Cleared only once a save actually starts, so schedules made while saving are
                // absorbed into this save.
                _scheduleSaving = false;

                if(DialogGarden.instance != null)
                {
                    DialogGarden.instance.Save();
                }

                if (DialogGardenWinter.instance != null)
                {
                    DialogGardenWinter.instance.Save();
                }

                if (PirateManager.instance != null)
                {
                    PirateManager.instance.Save();
                }

				if(HuntManager.instance != null)
				{
					HuntManager.instance.Save();
				}

				if(DamselManager.instance != null)
				{
					DamselManager.instance.Save();
				}

				if (TempleManager.instance != null)
				{
					TempleManager.instance.Save();
				}

                // The per-manager saves above run on the main thread; only the serializing work
                // moves to the coroutine.
                StartCoroutine(AsyncSaveCoroutine());
            }
        }

        /// <summary>
        /// Runs AsyncSaveTask through CielaSpike's StartCoroutineAsync, waits for it to finish,
        /// then clears _isSaving.
        /// </summary>
        private IEnumerator AsyncSaveCoroutine()
        {
            lastSavedTime = DateTime.UtcNow;
            CielaSpike.Task asyncTask;
            this.StartCoroutineAsync(AsyncSaveTask(), out asyncTask);

            yield return StartCoroutine(asyncTask.Wait());

            _isSaving = false;

            if (!String.IsNullOrEmpty(Collection.SaveLoad.errorMessage))
            {
                string stackTrace = String.IsNullOrEmpty(Collection.SaveLoad.errorStack) ? string.Empty : Collection.SaveLoad.errorStack;
            }
        }

        /// <summary>
        /// Serializes and stores the game locally off the Unity main thread. It then jumps back to
        /// the main thread to upload the encoded data through PlayFab.
        /// </summary>
        private IEnumerator AsyncSaveTask()
        {
            // After JumpBack the code runs on a background thread until JumpToUnity, so no Unity
            // objects are used in between.
            yield return CielaSpike.Ninja.JumpBack;

            byte[] byteData = null;
            string encoded = null;
            GameData gd = null;

            try
            {
                gd = Collection.GetGameData();
            }
            catch
            {
                gd = null;
            }

            if (gd != null && Collection.SaveLoad.IsGameDataValid(gd))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    Collection.Factory.BeforeSerialize(gd);
                    try
                    {
                        Collection.SaveLoad.Serializer.Serialize(ms, gd);
                        byteData = ms.ToArray();
                        // The encoded form is the one uploaded to PlayFab; a failure here leaves
                        // encoded null and the upload is skipped.
                        encoded = Collection.SaveLoad.Encode(byteData);
                    }
                    catch
                    {
                        byteData = null;
                    }
                }
            }

            if (byteData != null && byteData.Length > 0)
            {
                // Local save with the raw bytes, still off the main thread.
                Collection.SaveLoad.SaveGame(byteData, null);
            }

            // Back on the Unity main thread before the PlayFab connection is used.
            yield return CielaSpike.Ninja.JumpToUnity;

            if (byteData != null && byteData.Length > 0)
            {
                PlayfabConnection connection = SocialManager.GetConnection<PlayfabConnection>();
                // Upload needs a non-empty encoding and a connection that reports CanSave.
                if (!String.IsNullOrEmpty(encoded) && connection.CanSave)
                {
                    connection.SaveGame(encoded);
                }
            }

            yield return null;
        }

        /// <summary>
        /// Only sets a flag; Update runs SaveAsync on a later frame once the game is ready.
        /// </summary>
        public void ScheduleAutoSave()
        {
            _scheduleSaving = true;
        }

        /// <summary>
        /// Coroutine that closes whichever of the four dial views are open, then waits one frame.
        /// </summary>
        public static IEnumerator CloseToMain()
        {
            if (ExploreView.IsOpen)
                ExploreView.Close();
            if (BuildView.IsOpen)
                BuildView.Close();
            if (ForageView.IsOpen)
                ForageView.Close();
            if (LaborView.IsOpen)
                LaborView.Close();
            yield return null;
        }

        /// <summary>
        /// Refreshes each main view except the people and parts views.
        /// </summary>
        public void Refresh()
        {
            ExploreView.Refresh();
            ForageView.Refresh();
            BuildView.Refresh();
            LaborView.Refresh();
            ResourcesView.Refresh();
            CampView.Refresh();
            ShopView.Refresh();
            RehabView.Refresh();
        }

        private void OnEnable()
        {
        }

        /// <summary>
        /// Cached and reused on every pass of the tick loop.
        /// </summary>
        private WaitForSeconds _updateSecondsWait = new WaitForSeconds(1.0f);
        /// <summary>
        /// The running IEnumerator is kept so StopCoroutine can stop that exact instance.
        /// </summary>
        private IEnumerator _updateSeconds;

        /// <summary>
        /// Stopping first means at most one UpdateSeconds loop runs at a time.
        /// </summary>
        private void StartUpdates()
        {
            StopUpdates();
            this.StartCoroutine(_updateSeconds = UpdateSeconds());
        }

        private void StopUpdates()
        {
            if (_updateSeconds != null)
            {
                this.StopCoroutine(_updateSeconds);
                _updateSeconds = null;
            }
        }

        /// <summary>
        /// Ready means no save is running, the game is loaded and ready, and Hourglass has checked
        /// the time.
        /// </summary>
        private bool CheckIsReady()
        {
            return !Game.IsSaving && Game.IsReady && Hourglass.IsChecked;
        }

        private bool _scheduleSaving = false;
        /// <summary>
        /// Tracks whether HideHandles ran last, for ToggleHandles.
        /// </summary>
        private bool hiddenHandles = false;

        /// <summary>
        /// Called each second and on OnPeopleCleared. When the people view asks to send, it sends
        /// all work, ticks, logs the task start, schedules a save and resets the send flag.
        /// Otherwise it only advances work while the game is ready and not saving.
        /// </summary>
        private void Tick()
        {
            if (!CheckIsReady())
            {
                return;
            }
            bool shouldTick = PeopleView.ShouldSend();

            // Readiness is checked again after ShouldSend, and a false result falls through to the
            // plain tick branch.
            shouldTick &= CheckIsReady();

            if (shouldTick)
            {
                Work.SendAll();
                Work.Tick();
                AnalyticsManager.TasksStart();
                ScheduleAutoSave();
                PeopleView.ResetSend();
            }
            else if (Collection.GameData != null && IsReady && !IsSaving)
            {
                // A plain tick advances work without sending people or scheduling a save.
                Work.Tick();
            }
        }

        /// <summary>
        /// Runs offline labor production once, then loops forever: wait for readiness, tick, wait
        /// one second. A pass therefore takes at least a second, longer if readiness is lost.
        /// </summary>
        private IEnumerator UpdateSeconds()
        {

            WaitUntil waitUntilReady = new WaitUntil(CheckIsReady);

            // This coroutine won't execute till bound to Game data, so these labour tasks won't particiate in full tick at beginning of game
            // I'm running them here
            yield return StartCoroutine(LaborManager.Instance.TriggerOfflineProduction());

            while (true)
            {
                // Holds the loop while the game is saving, not ready or unchecked, so no tick runs
                // on stale time.
                yield return waitUntilReady;

                Tick();

				yield return _updateSecondsWait;
            }
        }

        /// <summary>
        /// Does nothing before Begin. Hourglass ticks once loaded; saving, tutorial processing and
        /// back navigation run only once ready.
        /// </summary>
        private void Update()
        {
            if (!Game.IsLoaded)
            {
                return;
            }

            Hourglass.Tick();

            if (!IsReady)
            {
                return;
            }

            if (_scheduleSaving)
            {
                // Runs on every ready frame while a save is scheduled, until SaveAsync can start
                // one.
                SaveAsync();
            }

            if (Tutorial != null)
            {
                Tutorial.Process();
            }
            else
            {
                // Without a tutorial view each dial view is set to use its empty state, and the
                // checks avoid reassigning values that are already set.
                if (!ExploreView.UseEmpty)
                    ExploreView.UseEmpty = true;
                if (!ForageView.UseEmpty)
                    ForageView.UseEmpty = true;
                if (!BuildView.UseEmpty)
                    BuildView.UseEmpty = true;
                if (!LaborView.UseEmpty)
                    LaborView.UseEmpty = true;
            }

            // Escape, which is also the Android back button in Unity, steps navigation back.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Navigation.Back();
            }
        }

        #region Helper Methods
        /// <summary>
        /// Maps changed models to the views that show them. Example: a Resource and a Person give
        /// BuildView, ExploreView and ResourcesView, then PeopleView, RehabView and ShopView. A
        /// Location of none of the four kinds adds nothing, and an Item that is neither a Resource
        /// nor a Part adds ForageView.
        /// </summary>
        public static List<BasicView> GetGroupsToBeRefreshed(List<Base> targets)
        {
            HashSet<BasicView> groups = new HashSet<BasicView>();
            foreach (Base target in targets)
            {
                if (target is Location)
                {
                    if (target is Explore)
                    {
                        groups.Add(ExploreView);
                    }
                    else if (target is Forage)
                    {
                        groups.Add(ForageView);
                    }
                    else if (target is Build)
                    {
                        groups.Add(BuildView);
                    }
                    else if(target is Labor)
                    {
                        groups.Add(LaborView);
                    }
                }
                else if (target is Person)
                {
                    groups.Add(PeopleView);
                    groups.Add(RehabView);
                    groups.Add(ShopView);
                }
                else if (target is Item)
                {
                    groups.Add(BuildView);
                    groups.Add(ExploreView);
                    if (target is Resource)
                    {
                        groups.Add(ResourcesView);
                    }
                    else if (target is Part)
                    {
                        groups.Add(PartsView);
                    }
                    else
                    {
                        groups.Add(ForageView);
                    }
                }
                else if (target is ShopItem)
                {
                    groups.Add(ShopView);
                }
            }

            // The HashSet has already removed duplicates, so the list holds each view once.
            List<BasicView> groupResults = new List<BasicView>(groups.Count);
            foreach (BasicView group in groups)
            {
                groupResults.Add(group);
            }

            return groupResults.Distinct().ToList();
        }
        #endregion

        /// <summary>
        /// Enters camp view: the flag is set first, each dial view updates its state, and the
        /// reminder moves down.
        /// </summary>
        public void HideHandles()
        {
            CampViewEnabled = true;
            forageView.UpdateStatePublic ();
            exploreView.UpdateStatePublic ();
            buildView.UpdateStatePublic ();
            laborView.UpdateStatePublic ();
            campViewReminderController.MoveDown ();
            hiddenHandles = true;
        }

        /// <summary>
        /// Leaves camp view in the same order, moving the reminder back up.
        /// </summary>
        public void ShowHandles()
        {
            CampViewEnabled = false;
            forageView.UpdateStatePublic();
            exploreView.UpdateStatePublic();
            buildView.UpdateStatePublic();
            laborView.UpdateStatePublic();
            campViewReminderController.MoveUp();
            hiddenHandles = false;
        }

        /// <summary>
        /// Shows the handles when they are hidden or any person is present. Hides them only when no
        /// people are left and forceToggle is true. Example: with Total 0, visible handles and
        /// forceToggle false, nothing changes.
        /// </summary>
        public void ToggleHandles(bool forceToggle = true)
        {
            if(hiddenHandles || peopleView.Total > 0)
            {
                ShowHandles();
                closeCampViewButton.SetActive(false);
            }
            else if (peopleView.Total == 0 && forceToggle)
            {
                HideHandles();
                closeCampViewButton.SetActive(true);
            }
        }

        /// <summary>
        /// Any non-zero count hides the camp view reminder; zero leaves it as it is.
        /// </summary>
        public void HideCampViewReminder(int count)
        {
            if (count != 0)
            {
                campViewReminderController.HideReminder();
            }
        }
    }
}
