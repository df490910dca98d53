/*
 * Keeps five live event triggers, registered under their names in Awake, in step with server data,
 * and schedules its own next check around their start and end times. Each game change, each return
 * from pause and each GlobalSettings update restarts the RefreshLiveEvent coroutine. That
 * coroutine waits until CheckStart passes and then loops. Each pass loads the collection's live
 * events and then the JSON "liveEvents" setting into the triggers, refreshes the game, sleeps
 * until the nearest trigger start or end, and asks the PlayfabConnection for fresh title data. The
 * static instance gives other code a single access point, and IsReady tells it that a first pass
 * has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DriftwoodIsland.Data;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DriftwoodIsland
{
    [Serializable]
    public class LiveEventManager : UIBehaviour
    {
        /// <summary>
        /// Set in Awake; the last manager to wake replaces any earlier one.
        /// </summary>
        public static LiveEventManager instance;
        public HalloweenLiveEvent halloweenLiveEvent;
        public WinterLiveEvent winterLiveEvent;
        public ChristmasLiveEvent christmasLiveEvent;
        public ValentinesLiveEvent valentinesLiveEvent;
        public XmasLiveEvent xmasLiveEvent;

        /// <summary>
        /// Becomes true once RefreshLiveEvent has loaded the triggers and is about to wait; nothing
        /// here sets it back to false.
        /// </summary>
        private bool _isReady;
        /// <summary>
        /// Handle of the running RefreshLiveEvent coroutine. Each restart stops the previous loop
        /// through this handle before starting a new one, so restarts do not stack loops.
        /// </summary>
        private IEnumerator _refreshLiveEvent;

        /// <summary>
        /// Holds the last successfully parsed "liveEvents" settings; a failed or null parse keeps
        /// the previous value.
        /// </summary>
        private LiveEventsSettings settings = new LiveEventsSettings();
        public Dictionary<string, LiveEventTrigger> triggers = new Dictionary<string, LiveEventTrigger>();

        public bool IsReady => _isReady;

        /// <summary>
        /// Returns null when no trigger was registered under that name.
        /// </summary>
        public LiveEventTrigger GetLiveEventTriggerByName(string name)
        {
            if (triggers.TryGetValue(name, out var trigger))
            {
                return trigger;
            }

            return null;
        }

        /// <summary>
        /// Registers the five serialized triggers by name. Every field must be assigned, and the
        /// names must differ because Dictionary.Add throws on a duplicate key.
        /// </summary>
        protected override void Awake()
        {
            instance = this;
            base.Awake();

            settings = new LiveEventsSettings();
            triggers = new Dictionary<string, LiveEventTrigger>();

            triggers.Add(xmasLiveEvent.name, xmasLiveEvent);
            triggers.Add(halloweenLiveEvent.name, halloweenLiveEvent);
            triggers.Add(winterLiveEvent.name, winterLiveEvent);
            triggers.Add(christmasLiveEvent.name, christmasLiveEvent);
            triggers.Add(valentinesLiveEvent.name, valentinesLiveEvent);

            if (_refreshLiveEvent != null)
                StopCoroutine(_refreshLiveEvent);
        }


        protected override void Start()
        {
            base.Start();
            // Any game change restarts the refresh loop; the isReady value passed to the listener
            // is not read.
            Game.OnGameChanged.AddListener(OnGameReady);
        }

        private void OnGameReady(bool isReady)
        {
            if (_refreshLiveEvent != null)
            {
                StopCoroutine(_refreshLiveEvent);
                _refreshLiveEvent = null;
            }

            // The assignment inside StartCoroutine stores the same enumerator that runs, so a
            // later StopCoroutine can target it.
            StartCoroutine(_refreshLiveEvent = RefreshLiveEvent());
        }


        protected override void OnDestroy()
        {
            // RefreshLiveEvent subscribes OnUpdateTrigger, so both listeners are removed here to
            // stop the events from calling a destroyed object.
            GlobalSettings.OnUpdate.RemoveListener(OnUpdateTrigger);
            Game.OnGameChanged.RemoveListener(OnGameReady);
            base.OnDestroy();
        }

        /// <summary>
        /// Loads every collection live event whose name matches a trigger; events with no matching
        /// trigger are ignored.
        /// </summary>
        private void UpdateTriggersWithLiveEvents()
        {
            var liveEvents = Collection.GetLiveEvents();
            foreach (var liveEvent in liveEvents)
                if (triggers.TryGetValue(liveEvent.Name, out var trigger))
                    trigger.Load(liveEvent);
        }

        /// <summary>
        /// Applies the parsed settings the same way. It runs after UpdateTriggersWithLiveEvents, so
        /// for a name found in both sources the settings entry is the one loaded last.
        /// </summary>
        private void UpdateTriggersWithSettings()
        {
            if (settings == null) return;
            if (settings.events == null) return;


            foreach (var liveEvent in settings.events)
            {
                if (triggers.TryGetValue(liveEvent.Name, out var trigger))
                {
                    trigger.Load(liveEvent);
                }
            }
        }

        /// <summary>
        /// forces the event to update from the server
        /// </summary>
        public void ForceLiveEventUpdate()
        {
            // Does nothing when no PlayfabConnection is registered.
            var connection = SocialManager.GetConnection<PlayfabConnection>();
            if (connection != null)
            {
                connection.UpdateTitleData();
            }
        }


        /// <summary>
        /// loads the liveEvent and settings for each event
        /// </summary>
        private void UpdateTriggers()
        {
            // Nothing is loaded until the Loader exists.
            if (Loader.Instance == null)
                return;

            UpdateTriggersWithLiveEvents();

            var strSettings = GlobalSettings.GetString("liveEvents");
            // A missing "liveEvents" string skips parsing, but the previously stored settings are
            // still reapplied below.
            if (strSettings != null)
                try
                {
                    var eventSettings = JsonUtility.FromJson<LiveEventsSettings>(strSettings);
                    if (eventSettings != null)
                    {
                        settings = eventSettings;
                    }
                }
                catch (Exception ex)
                {
                    // Malformed JSON is logged, and the earlier settings stay in use.
                    Debug.LogException(ex);
                }

            UpdateTriggersWithSettings();
        }


        /// <summary>
        /// Ensures the reward for an liveEvenTrigger does not get created twice and grants it to the player
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="rewardId"></param>
        /// <param name="origin"></param>
        public void Reward(string eventId, string rewardId, Base origin = null)
        {
            // Matches by substring, so an eventId contained in several trigger names rewards only
            // the first match in dictionary order. The triggers are reloaded afterwards even when
            // nothing matched.
            foreach (var trigger in triggers)
                if (trigger.Value.name.Contains(eventId))
                {
                    trigger.Value.Reward(rewardId, origin);
                    break;
                }

            UpdateTriggers();
        }

        private void OnApplicationPause(bool pause)
        {
            // Resuming (pause == false) restarts the refresh loop so the timers are recomputed
            // against the current time; pausing does nothing.
            if (!pause)
            {
                if (_refreshLiveEvent != null)
                {
                    StopCoroutine(_refreshLiveEvent);
                }

                StartCoroutine(_refreshLiveEvent = RefreshLiveEvent());
            }
        }



        private bool CheckStart()
        {
            // Every condition must hold before the refresh loop does any work: the game is ready
            // and not saving, the loader exists, game data is loaded with no pending upgrade, and
            // Hourglass is checked.
            return Game.Instance != null
                      && Game.IsReady
                      && !Game.IsSaving
                      && Loader.Instance != null
                      && Collection.IsGameDataLoaded
                      && Collection.DoUpgrade == false
                      && Hourglass.IsChecked;
        }

        /// <summary>
        /// Runs on each GlobalSettings update; restarting the loop makes it reload the triggers
        /// from the new settings as soon as CheckStart passes.
        /// </summary>
        private void OnUpdateTrigger()
        {
            if (_refreshLiveEvent != null)
            {
                StopCoroutine(_refreshLiveEvent);
            }

            StartCoroutine(_refreshLiveEvent = RefreshLiveEvent());
        }

        public IEnumerator RefreshLiveEvent()
        {
            yield return new WaitUntil(CheckStart);
            // Removing before adding keeps a single subscription even though this coroutine is
            // restarted many times.
            GlobalSettings.OnUpdate.RemoveListener(OnUpdateTrigger);
            GlobalSettings.OnUpdate.AddListener(OnUpdateTrigger);

            while (true)
            {
                /// First Update the triggers
                UpdateTriggers();

                Game.Instance.Refresh();
                var connection = SocialManager.GetConnection<PlayfabConnection>();
                // With a connection, the loop sleeps until the nearest trigger change, at most
                // 86400 seconds, and then requests fresh title data.
                if (connection != null)
                {
                    /// Set initial timer to override
                    var delay = 86400f;

                    /// Cycle trough each event to find the closest to go next
                    foreach (var trigger in triggers)
                    {
                        var eventTrigger = trigger.Value;
                        var eventData = eventTrigger.LiveEvent;
                        var state = eventTrigger.GetState();

                        var end = TimeSpan.Zero;
                        var rest = 86400f;


                        switch (state)
                        {
                            case LiveEventState.None:
                                break;
                            case LiveEventState.Waiting:
                                end = eventData.Start - Hourglass.ProjectedNow;
                                break;
                            case LiveEventState.Active:
                                end = eventData.End - Hourglass.ProjectedNow;
                                break;
                            case LiveEventState.Ended:
                                break;
                        }

                        // None and Ended leave end at zero, and a time already passed gives a
                        // negative span. Both fall back to a 60-second retry, so any such trigger
                        // caps the wait at one minute. Example: one trigger Active with 1800 s
                        // left and another Waiting 7200 s ahead give a delay of 1800 s.
                        if (end <= TimeSpan.Zero)
                        {
                            rest = 60f;
                        }
                        else
                        {
                            rest = (float)end.Duration().TotalSeconds;
                        }

                        // Keeps the smallest wait; a rest above 86400 seconds never replaces the
                        // starting value.
                        if (rest <= delay)
                        {
                            delay = rest;
                        }
                    }

                    // IsReady turns true only after the triggers have been loaded at least once.
                    _isReady = true;
                    yield return new WaitForSeconds(delay);

                    /// Last give the player an updates source to work with
                    connection.UpdateTitleData();
                }
                else
                {
                    // no server: look again in a minute
                    _isReady = true;
                    yield return new WaitForSeconds(60f);
                }
            }
        }
    }
}
