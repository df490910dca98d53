/*
 * Picks one promotional banner and one button from JSON settings, loads their images from a disk
 * cache or the web, and shows the button with a countdown until the banner's duration runs out. A
 * game-changed event starts LoadData, which waits for the game, the settings and the value pack
 * manager, then ReloadLivePacks parses the JSON and asks PlayFab for the player's segments. The
 * segment result drives CheckConditions, which selects the highest-priority valid banner and
 * button and has GetData fill spriteData. WaitForContent and WaitToShowButton then show the button
 * once both sprite sets are ready and the schedule allows it. Each shown pack is saved under a
 * "_old" key, so a restart within its duration reuses it instead of selecting again, and popup
 * presses come back through Clicked.
 */
using System;
using System.IO;
using System.Collections;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using System.Globalization;
using DriftwoodIsland.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DriftwoodIsland.Logic;
using LivePackEvents;

namespace DriftwoodIsland
{
    /// <summary>
    /// Keeps all state for one load, select and show cycle on a single component; the coroutine
    /// handle fields let each stage stop an earlier run of itself before starting again.
    /// </summary>
    public class LivePackManager : MonoBehaviour
    {
        [SerializeField] LivePackView livePackView = default;
        [SerializeField] LivePackButton livePackButton = default;
        /// <summary>
        /// Awake subscribes a full reload to this event, and View passes it to the view, so the
        /// popup can restart the whole loading sequence.
        /// </summary>
        public Logic.LivePackEvent clearData = new Logic.LivePackEvent();

        /// <summary>
        /// Current selection: banner, button, start time and delay; CheckPreviousSettingsOK
        /// replaces it whole when it restores a saved pack.
        /// </summary>
        LivePack lp = new LivePack();
        /// <summary>
        /// Raw JSON settings and the last values parsed from them; CheckSettingStrings compares
        /// each pair to decide whether NeedToReload parses again.
        /// </summary>
        private string lpButtonSettings;
        private string lpButtonSettingsOld;
        private string lpSettings;
        private string lpSettingsOld;
        
        /// <summary>
        /// One flag per settings key; true means that JSON must be parsed again.
        /// </summary>
        Dictionary<string, bool> needToReload;
        /// <summary>
        /// Loaded sprites keyed first by banner or button id, then by image index; the button uses
        /// index 0 and a banner uses 0 to spriteNames.Count - 1.
        /// </summary>
        Dictionary<string, Dictionary<int, LivePackSpriteData>> spriteData;
        /// <summary>
        /// Rebuilt in each GetData; its inner dictionaries are the same objects stored in
        /// spriteData, so LoadImage can add by list position (GetData passes 0 for the button and 1
        /// for the banner).
        /// </summary>
        List<Dictionary<int, LivePackSpriteData>> spriteListHelper;

        public List<LivePackBanner> activeBanners;
        /// <summary>
        /// Timer components created by PopulatePopup; UpdateTimers passes the remaining time to
        /// each non-null entry.
        /// </summary>
        public List<GeneralTimer> timers;
        /// <summary>
        /// Player segment ids from PlayFab; while this is null, CreateMember skips the repeat and
        /// condition checks.
        /// </summary>
        List<string> segments;

        /// <summary>
        /// Cached waits: UpdateTimers ticks once a minute while at least one full hour remains and
        /// once a second otherwise.
        /// </summary>
        readonly WaitForSeconds _waitMin = new WaitForSeconds(60f);
        readonly WaitForSeconds _waitSec = new WaitForSeconds(1f);

        /// <summary>
        /// Parsed settings; url is the prefix that GetImage puts in front of each image name.
        /// </summary>
        public LivePackData bannerData;
        public string url;
        public ButtonData buttonData;
        /// <summary>
        /// Both flags must be true before WaitForContent lets the button show; GetData resets them
        /// and CheckIfDownloadsDone sets them.
        /// </summary>
        private ContentReady contentReady = new ContentReady();

        #region For checking

        /// <summary>
        /// True when CheckPreviousSettingsOK restored a saved pack that is still running; segments
        /// are then not fetched, CreateContent is skipped and ShowButton keeps the saved times.
        /// </summary>
        public bool loadFromOld;
        public bool savedBannerInfoSent;
        /// <summary>
        /// Set once an item grant or purchase starts; it makes CheckPreviousSettingsOK ignore the
        /// saved pack and keeps WaitToShowButton waiting for startNext.
        /// </summary>
        public bool bannerWasClicked;
        /// <summary>
        /// Earliest time the next pack may show: start plus duration plus delay, in minutes.
        /// </summary>
        public DateTime startNext;

        #endregion

        #region IEnumerators
        /// <summary>
        /// Handles of running coroutines, kept so a stage can stop its previous run before starting
        /// a new one.
        /// </summary>
        IEnumerator loadData;
        IEnumerator waitForData;
        IEnumerator updateTimers;
        IEnumerator waitUntilConditionsMet;
        IEnumerator waitToShowButton;
        IEnumerator waitForDelay;

        /// <summary>
        /// Whole seconds left until the target of the latest TimeHasEnded poll.
        /// </summary>
        int timeLeft;
        #endregion

        #region Dictionaries
        /// <summary>
        /// Maps an element kind in a banner's elements list to the template the view instantiates;
        /// PopulatePopup skips kinds not listed here.
        /// </summary>
        Dictionary<string, string> prefabNames = new Dictionary<string, string>
        {
            { "image", "ImageTemplate"},
            { "text", "TextTemplate"},
            { "button", "ButtonTemplate"},
            { "timer", "TimerTemplate"}
        };

        /// <summary>
        /// Number of texts and images each element kind uses; BannerStructureOk adds these up, so
        /// elements [image, text, image] need 2 sprite names and 1 text.
        /// </summary>
        Dictionary<string, Dictionary<string, int>> prefabMetaData = new Dictionary<string, Dictionary<string, int>>
        {
            { "image", new Dictionary<string, int>{ { "texts" , 0}, { "images" , 1}} },
            { "text", new Dictionary<string, int>{ { "texts" , 1}, { "images" , 0}} },
            { "button", new Dictionary<string, int>{ { "texts" , 0}, { "images" , 0}} },
            { "timer", new Dictionary<string, int>{ { "texts" , 0}, { "images" , 0}} }
        };
        #endregion
        /// <summary>
        /// Hides the button before any data exists, routes button clicks to View and routes
        /// clearData to a full reload.
        /// </summary>
        private void Awake()
        {
            Debug.Log("Start live pack manager");
            livePackButton.gameObject.SetActive(false);
            bannerWasClicked = false;

            livePackButton.onClick.AddListener(View);

            clearData.AddListener(() =>
            {
                ClearData("manager awake");
            });

            timeLeft = -12;
        }

        /// <summary>
        /// Subscribes to game changes, which restart LoadData; CheckSettingStrings overwrites the
        /// initial reload flags before anything reads them.
        /// </summary>
        void Start()
        {
            Game.OnGameChanged.AddListener(OnGameReady);
            contentReady.buttonReady = contentReady.bannerReady = false;

            spriteData = new Dictionary<string, Dictionary<int, LivePackSpriteData>>();
            needToReload = new Dictionary<string, bool>
            {
                { "livePackData", true},
                { "livePackButton", true}
            };
        }

        /// <summary>
        /// Restarts the whole loading sequence through OnGameReady, whatever the origin.
        /// </summary>
        public void ClearData(string origin)
        {
            OnGameReady(true);
        }

        /// <summary>
        /// Stops a LoadData that is still waiting so only one sequence runs, then starts a new one;
        /// isReady is not read.
        /// </summary>
        void OnGameReady(bool isReady)
        {
            if (loadData != null)
                StopCoroutine(loadData);
            StartCoroutine(loadData = LoadData());

        }
        /// <summary>
        /// Runs while the button is shown: the button reports the time left, each banner timer gets
        /// the same span plus the pack duration, and the loop sleeps according to the hours left.
        /// </summary>
        IEnumerator UpdateTimers()
        {
            while (true)
            {
                TimeSpan diffToEnd = livePackButton.UpdateTime();

                // A negative span means the pack has expired; TimerEnded stops this coroutine
                // through its handle and hides or reloads.
                if (diffToEnd.TotalSeconds < 0)
                {
                    TimerEnded();
                    yield return null;
                }

                foreach (var timer in timers)
                {
                    if (timer != null)
                        timer.UpdateTime(diffToEnd, lp.banner.duration);
                }
                // FloorToInt of TotalHours is above 0 only when a full hour remains, so 59 minutes
                // gives 0 and a one-second wait, while 2 h 10 min gives 2 and a one-minute wait.
                yield return Mathf.FloorToInt((float)diffToEnd.TotalHours) > 0 ? _waitMin : _waitSec;
            }

        }

        /// <summary>
        /// Time left until startNext; negative once it has passed.
        /// </summary>
        TimeSpan UpdateTimeNext()
        {
            return startNext - Hourglass.ProjectedNow;
        }

        /// <summary>
        /// Walks the banner elements in order and adds one template for each; separate counters
        /// make the n-th image, text or button use the n-th matching entry of the banner data.
        /// </summary>
        void PopulatePopup()
        {
            int imageIndex = 0;
            int textIndex = 0;
            int buttonIndex = 0;
            string currentPrefab;
            string currentString;

            for (int i = 0; i < lp.banner.elements.Count; i++)
            {
                currentString = lp.banner.elements[i];

                // Unknown element kinds add nothing and use up no counter.
                if (!prefabNames.TryGetValue(currentString, out currentPrefab))
                    continue;

                switch (currentString)
                {
                    case "image":
                        livePackView.AddPrefab(currentPrefab, lp.banner.id, imageIndex);
                        imageIndex++;
                        break;
                    case "text":
                        // For banners chosen by CreateMember, BannerStructureOk has checked that
                        // texts holds exactly one entry per text element, so textIndex stays in
                        // range.
                        livePackView.AddPrefab(currentPrefab, lp.banner.id, lp.banner.texts[textIndex]);
                        textIndex++;
                        break;
                    case "button":
                        // The overload with a label is used only when buttonTexts has entries; the
                        // label is chosen by the button's position among button elements.
                        bool checkButton = false;
                        if (lp.banner.buttonTexts != null)
                        {
                            if (lp.banner.buttonTexts.Count > 0)
                                checkButton = true;
                        }

                        if (!checkButton)
                            livePackView.AddPrefab(currentPrefab, lp.banner.id, buttonIndex, lp.banner.bannerType, lp.banner.payload, this);
                        else
                            livePackView.AddPrefab(currentPrefab, lp.banner.id, buttonIndex, lp.banner.bannerType, lp.banner.payload, this, lp.banner.buttonTexts[buttonIndex]);

                        buttonIndex++;
                        break;
                    case "timer":
                        // Each timer element registers its GeneralTimer so UpdateTimers keeps it
                        // in step with the button countdown.
                        RectTransform timerRect = livePackView.AddPrefab(currentPrefab, lp.banner.id);
                        timers.Add(timerRect.GetComponent<GeneralTimer>());
                        break;
                    default:
                        break;
                }
            }

            livePackView.SetTitle(lp.banner.titleTexts);
        }

        /// <summary>
        /// Ends the countdown and hides the button; if the popup is open it is only hidden,
        /// otherwise ClearData restarts loading and selection.
        /// </summary>
        private void TimerEnded()
        {
            if (updateTimers != null)
                StopCoroutine(updateTimers);
            if (livePackButton.gameObject.activeSelf)
                livePackButton.Hide();
            if (livePackView.gameObject.activeSelf)
            {
                livePackView.Hide();
            }
            else
            {
                ClearData("time ran out");
            }
        }
        /// <summary>
        /// Gives the view the reload event and every loaded sprite, builds the popup from the
        /// banner elements, shows it and reports an impression for the current banner and button
        /// ids.
        /// </summary>
        void View()
        {
            if (spriteData == null)
            {
                Debug.Log("data is null");
                return;
            }
            livePackView.AddEvent(clearData);
            livePackView.SetContent(spriteData);
            PopulatePopup();
            livePackView.Show();
            LivePackEventHandler.SendImpressionEvent(lp.banner.id, lp.button.id);
        }

        /// <summary>
        /// Linear search by id; when FilterMembers found nothing, its empty id matches no member
        /// and a new default banner is returned instead of null.
        /// </summary>
        LivePackBannerData GetBanner(string id)
        {
            foreach (LivePackBannerData member in bannerData.members)
            {
                if (member.id == id)
                {
                    return member;
                }
            }

            return new LivePackBannerData();
        }

        /// <summary>
        /// Same lookup for buttons, returning a new default button when no id matches.
        /// </summary>
        ButtonSingleData GetButton(string id)
        {
            foreach (ButtonSingleData member in buttonData.members)
            {
                if (member.id == id)
                {
                    return member;
                }
            }

            return new ButtonSingleData();
        }

        /// <summary>
        /// Gate for showing: a banner and a button must both be selected, the game must be ready
        /// and the world flag must be set; WaitUntilConditionsMet polls this.
        /// </summary>
        bool CheckIfShowButton()
        {
            if (!ContentCheck())
                return false;

            if (!Game.IsReady)
                return false;

            if(!DriftwoodIsland.Data.Collection.World.UseNewBuyerPack)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An empty id on either side means selection found nothing to show.
        /// </summary>
        bool ContentCheck()
        {
            if (string.IsNullOrEmpty(lp.banner.id))
            {
                return false;
            }

            if (string.IsNullOrEmpty(lp.button.id))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Main step once settings are known: select again unless a saved pack was restored, then
        /// either fetch the images and wait for them, or hide the button and poll until the gate
        /// opens, which calls back here.
        /// </summary>
        void CheckConditions()
        {
            if (!loadFromOld)
                CreateContent();

            if (CheckIfShowButton())
            {
                if (waitUntilConditionsMet != null)
                    StopCoroutine(waitUntilConditionsMet);

                // With an empty url no images are fetched and no button appears in this pass.
                if (!string.IsNullOrEmpty(url))
                {
                    GetData();
                    if (waitForData != null)
                        StopCoroutine(waitForData);
                    // Restarts the wait so that only one WaitForContent watches the ready flags.
                    StartCoroutine(waitForData = WaitForContent());
                }
            }
            else
            {
                livePackButton.gameObject.SetActive(false);
                // When the gate opens, WaitUntilConditionsMet runs this method again, so a fresh
                // selection is made.
                StartCoroutine(waitUntilConditionsMet = WaitUntilConditionsMet());
            }

        }

        /// <summary>
        /// Waits one more frame after the gate opens, then repeats the whole check.
        /// </summary>
        IEnumerator WaitUntilConditionsMet()
        {
            yield return new WaitUntil(() => CheckIfShowButton());
            yield return null;
            CheckConditions();
        }

        /// <summary>
        /// After both sprite sets report ready, waits one frame and one second before trying to
        /// show the button.
        /// </summary>
        IEnumerator WaitForContent()
        {
            yield return new WaitUntil(() => CheckIfContentReady());
            yield return null;
            yield return _waitSec;
            TryToShowButton();
            yield return null;
        }

        /// <summary>
        /// Needs the sprite at index 0 under the button id and hides the button without it; with
        /// it, sets the image and bubble texts and, unless the button is already showing, starts
        /// the scheduler.
        /// </summary>
        void TryToShowButton()
        {
            Dictionary<int, LivePackSpriteData> spriteDataHelper;

            if (spriteData.TryGetValue(lp.button.id, out spriteDataHelper))
            {
                LivePackSpriteData spriteDataHelperSingle;
                if (spriteDataHelper.TryGetValue(0, out spriteDataHelperSingle))
                {
                    livePackButton.SetImage(spriteDataHelperSingle.sprite);
                    livePackButton.SetBubbleText(lp.button.bubbleTexts);

                    if (!livePackButton.isShowing)
                    {
                        if (waitToShowButton != null)
                            StopCoroutine(waitToShowButton);
                        StartCoroutine(waitToShowButton = WaitToShowButton());
                    }
                }
                else
                {
                    livePackButton.gameObject.SetActive(false);
                }
            }
            else
            {
                livePackButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Loops until ShowButton stops it through waitToShowButton; a show is due once startNext
        /// has passed, or while the current pack is inside its duration and was not clicked.
        /// </summary>
        IEnumerator WaitToShowButton()
        {
            while (true)
            {
                // Example: start 10:00 with duration 30 is still inside its duration at 10:20, so
                // a restored, unclicked pack shows again.
                if (startNext < Hourglass.ProjectedNow
                    || (lp.start.AddMinutes(lp.banner.duration) > Hourglass.ProjectedNow && !bannerWasClicked))
                {
                    // A pack that is not forced waits about five seconds; TimeHasEnded then calls
                    // ShowButton, which stops this loop.
                    if (lp.banner.inYourFace != "yes")
                    {
                        DateTime waitUntilTime = Hourglass.ProjectedNow.AddSeconds(5);
                        yield return new WaitUntil(() => TimeHasEnded(waitUntilTime));
                        yield return null;
                    }
                    else
                    {
                        // "yes" shows the button at once, and ShowButton also opens the popup in
                        // that case.
                        yield return null;
                        ShowButton();
                        yield return null;
                    }
                }
                else
                {
                    // Not due yet: wait until startNext, when TimeHasEnded shows the button.
                    DateTime waitUntilTime = startNext;
                    yield return new WaitUntil(() => TimeHasEnded(waitUntilTime));
                    yield return null;
                }
            }

        }

        /// <summary>
        /// WaitUntil polls this every frame; it stores the whole seconds left in timeLeft and, once
        /// the target is reached, shows the button as a side effect before returning true.
        /// </summary>
        bool TimeHasEnded(DateTime startTime)
        {
            TimeSpan deltaT = startTime - Hourglass.ProjectedNow;
            if (timeLeft != (int)deltaT.TotalSeconds)
                timeLeft = (int)deltaT.TotalSeconds;
            if (deltaT.TotalSeconds <= 0)
            {
                ShowButton();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stops the scheduler first, because this can be called from inside it.
        /// </summary>
        void ShowButton()
        {
            if (waitToShowButton != null)
                StopCoroutine(waitToShowButton);

            bannerWasClicked = false;

            // A restored pack keeps its saved start and startNext so its countdown continues; a
            // newly selected pack starts now.
            if (!loadFromOld)
            {
                lp.start = Hourglass.ProjectedNow;
                // Example: duration 30 and delay 60 starting at 10:00 give startNext 11:30.
                startNext = lp.start.Add(TimeSpan.FromMinutes(lp.banner.duration + lp.delay));
            }

            livePackButton.SetTimer(lp.banner.duration, lp.start);

            if (updateTimers != null)
                StopCoroutine(updateTimers);
            StartCoroutine(updateTimers = UpdateTimers());
            livePackButton.Show();
            // Saving and the repeat count happen on every show, restored packs included.
            SaveCurrentBanner();
            IncrementRepeat();

            if (lp.banner.inYourFace == "yes")
                View();
        }

        /// <summary>
        /// Writes lp, with string copies of start and startNext, to PlayerPrefs and to the save
        /// collection under livePackData_old, and writes the url to PlayerPrefs; a zero-duration
        /// pack is not written, but GlobalSettings.Save runs either way.
        /// </summary>
        void SaveCurrentBanner()
        {
            string selectorString = "_old";

            if (lp.banner.duration != 0)
            {
                lp._startStr = Hourglass.DateTimeToString(lp.start);
                // Times are stored as strings because JsonUtility does not serialize DateTime;
                // CheckPreviousSettingsOK parses them back.
                lp._startNext = Hourglass.DateTimeToString(lp.start.Add(TimeSpan.FromMinutes(lp.banner.duration + lp.delay)));
                string jsonStr = JsonUtility.ToJson(lp);
                if (!string.IsNullOrEmpty(jsonStr))
                {
                    PlayerPrefs.SetString("livePackData" + selectorString, jsonStr);
                    PlayerPrefs.SetString("livePackData_url", url);
                    DriftwoodIsland.Data.Collection.TrySetString("livePackData" + selectorString, jsonStr);
                }
            }
            GlobalSettings.Save();
        }

        bool CheckIfContentReady()
        {
            return contentReady.bannerReady && contentReady.buttonReady;
        }

        /// <summary>
        /// The banner is selected first because an id_banner condition on a button compares against
        /// lp.banner.id.
        /// </summary>
        void CreateContent()
        {
            CreateMember(bannerData);
            CreateMember(buttonData);
        }

        /// <summary>
        /// Keeps each banner that passes the structure, repeat, condition and purchase checks, then
        /// looks up the one with the highest priority; an empty or null list leaves lp.banner
        /// unchanged.
        /// </summary>
        void CreateMember(LivePackData data)
        {
            if (data.members == null || data.members.Count == 0)
                return;

            Dictionary<string, int> priorities = new Dictionary<string, int>();
            foreach (LivePackBannerData member in data.members)
            {
                if (!BannerStructureOk(member))
                {
                    continue;
                }

                // Repeat limits and conditions apply only once segments have arrived.
                if (segments != null)
                {
                    if (!RepeatsOk(member.id, member.repeat) || !ConditionsOK(member.conditions))
                        continue;
                }

                //prevent IAPs from being shown if user has already bought it
                if (member.bannerType == LivePackType.IAP)
                {
                    // An IAP banner needs a value pack manager and a payload sku; the sku must be
                    // a value pack not yet bought or, failing that, a known shop item.
                    if (DriftwoodIsland.Logic.ValuePackManager.instance == null)
                    {
                        continue;
                    }
                    if (member.payload == null || member.payload.Count == 0)
                    {
                        continue;
                    }
                    else
                    {
                        ValuePackData vpd = DriftwoodIsland.Logic.ValuePackManager.instance.GetValuePackBySku(member.payload[0]);
                        if (vpd == null)
                        {
                            DriftwoodIsland.Data.ShopItem potential_iap = DriftwoodIsland.Logic.ShopManager.instance.GetBySku(member.payload[0]);
                            if(potential_iap == null)
                            {
                                continue; //wasn't a real iap at all, so bad settings
                            }
                        }
                        else if (vpd.IsBought)
                        {
                            continue; //wasa a valid IAP, but they bought it so don't show it (even if it was day 10 or whatever)
                        }
                    }
                }

                int priority;
                // A priority that is not an integer counts as 0.
                if (!int.TryParse(member.priority, out priority))
                    priority = 0;

                // A repeated id overwrites its earlier entry, so the last valid one's priority
                // counts.
                priorities[member.id] = priority;

            }

            lp.banner = GetBanner(FilterMembers(priorities));
        }

        /// <summary>
        /// Button selection uses the same priority rule but checks only the sprite name and the
        /// conditions.
        /// </summary>
        void CreateMember(ButtonData data)
        {
            Dictionary<string, int> priorities = new Dictionary<string, int>();
            foreach (ButtonSingleData member in data.members)
            {
                if (!ButtonStructureOK(member))
                    continue;

                if (segments != null)
                {
                    if (!ConditionsOK(member.conditions))
                        continue;
                }

                int priority;
                if (!int.TryParse(member.priority, out priority))
                    priority = 0;

                priorities[member.id] = priority;

            }
            lp.button = GetButton(FilterMembers(priorities));
        }

        /// <summary>
        /// Returns the key with the strictly highest value, so on a tie the first key met wins,
        /// e.g. {a:2, b:5, c:5} gives b; an empty dictionary gives an empty string.
        /// </summary>
        string FilterMembers(Dictionary<string, int> members)
        {
            int highestPriority = -99999;
            string bestMember = string.Empty;
            foreach (KeyValuePair<string, int> member in members)
            {
                if (member.Value > highestPriority)
                {
                    highestPriority = member.Value;
                    bestMember = member.Key;
                }
            }
            return bestMember;
        }

        /// <summary>
        /// Every element kind must be known, and the summed counts must equal spriteNames and
        /// texts, e.g. [image, text, button] needs exactly one sprite name and one text; the
        /// payload is checked last.
        /// </summary>
        bool BannerStructureOk(LivePackBannerData banner)
        {
            int images = 0;
            int texts = 0;
            Dictionary<string, int> elementCounts;
            foreach (string member in banner.elements)
            {
                // Any exception while counting is treated as a bad structure.
                try
                {
                    if (prefabMetaData.TryGetValue(member, out elementCounts))
                    {
                        images += prefabMetaData[member]["images"];
                        texts += prefabMetaData[member]["texts"];
                    }
                    else
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
            }
            if (images != banner.spriteNames.Count || texts != banner.texts.Count)
            {
                return false;
            }

            if (!CheckPayload(banner))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A button is usable only if it names a sprite to load.
        /// </summary>
        bool ButtonStructureOK(ButtonSingleData button)
        {

            if (string.IsNullOrEmpty(button.spriteName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An IAP banner needs its first payload entry to be a billing product; an ITEM banner
        /// needs an existing item id and an amount that parses as an invariant-culture float, such
        /// as "2.5"; any other type is rejected.
        /// </summary>
        bool CheckPayload(LivePackBannerData banner)
        {
            bool valid = true;

            switch (banner.bannerType)
            {
                case LivePackType.IAP:
                    if (banner.payload != null)
                    {
                        BillingProduct product = BillingManager.instance.GetProductWithSku(banner.payload[0]);

                        if (product == null)
                        {
                            valid = false;
                        }
                    }
                    break;
                case LivePackType.ITEM:
                    {
                        DriftwoodIsland.Data.Item itemToChange = null;

                        string s = banner.payload[0];
                        if (s != null)
                        {
                            itemToChange = Collection.GetObject<DriftwoodIsland.Data.Item>(s);
                        }
                        else
                        {
                            valid = false;
                            break;
                        }

                        if (itemToChange != null)
                        {
                            s = null;
                            s = banner.payload[1];
                            float amount;
                            if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out amount))
                            {
                                valid = false;
                            }
                        }
                        else
                        {
                            valid = false;
                        }
                        break;
                    }
                default:
                    valid = false;
                    break;
            }
            return valid;
        }

        /// <summary>
        /// Every listed condition must hold; a null or empty list, any "disable" entry or an
        /// unknown type gives false. "all" passes, "segment" needs the player in that segment, and
        /// the id types compare with the currently selected banner or button, so [segment S,
        /// id_banner X] needs both.
        /// </summary>
        bool ConditionsOK(List<Condition> conds)
        {
            bool valid = true;

            bool not = true;
            if (conds == null || conds.Count == 0)
            {
                return false; //no conditions = no active showing!
            }
            foreach (Condition cond in conds)
            {
                switch (cond.conditionType)
                {
                    case "segment":
                        valid &= segments.Contains(cond.id);
                        break;
                    case "disable":
                        valid = false;
                        break;
                    case "all":
                        valid &= not;
                        break;
                    case "id_banner":
                        valid &= cond.id == lp.banner.id;
                        break;
                    case "id_button":
                        valid &= cond.id == lp.button.id;
                        break;
                    default:
                        valid = false;
                        break;
                }
            }

            return valid;
        }

        /// <summary>
        /// An empty id or a non-numeric repeat rejects the banner, and 0 means no limit; otherwise
        /// the stored view count must not exceed repeat, so repeat 3 allows counts 0 to 3.
        /// </summary>
        bool RepeatsOk(string id, string repeat)
        {
            int repeats;
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            if (int.TryParse(repeat, out repeats))
            {
            }
            else
            {
                return false;
            }

            if (repeats == 0)
                return true;

            // Reads PlayerPrefs first and falls back to the save collection, then to 0 when
            // neither holds a count.
            int viewed = PlayerPrefs.GetInt(id + "_repeat", -1);
            if (viewed == -1 && !DriftwoodIsland.Data.Collection.TryGetInt(id + "_repeat", out viewed))
                viewed = 0;

            if (viewed > repeats)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parses only the settings that changed; a fresh selection fetches segments first, while a
        /// restored pack goes straight to CheckConditions.
        /// </summary>
        void ReloadLivePacks()
        {
            CheckSettingStrings();
            NeedToReload();

            if (!loadFromOld)
            {
                GetPlayerSegmentsRequest request = new GetPlayerSegmentsRequest();
                PlayFabClientAPI.GetPlayerSegments(request, OnPlayFabPlayerSegmentResult, OnPlayFabPlayerSegmentResultFail);
            }
            else
            {
                CheckConditions();
            }
        }

        /// <summary>
        /// Replaces the segment list, which also turns on repeat and condition filtering in
        /// CreateMember.
        /// </summary>
        void OnPlayFabPlayerSegmentResult(GetPlayerSegmentsResult result)
        {
            segments = new List<string>();
            foreach (GetSegmentResult segment in result.Segments)
            {
                segments.Add(segment.Id);
            }

            CheckConditions();
        }

        /// <summary>
        /// On failure the button is hidden and no selection is made.
        /// </summary>
        void OnPlayFabPlayerSegmentResultFail(PlayFabError error)
        {
            Debug.Log("Got playfab segments error" + error.GenerateErrorReport());
            livePackButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Compares each raw string with the last one parsed and records whether it changed; the
        /// first call finds null old values, so any non-null string is flagged.
        /// </summary>
        void CheckSettingStrings()
        {
            if (lpSettingsOld != lpSettings)
            {
                lpSettingsOld = lpSettings;
                needToReload["livePackData"] = true;
            }
            else
            {
                needToReload["livePackData"] = false;
            }

            if (lpButtonSettingsOld != lpButtonSettings)
            {
                lpButtonSettingsOld = lpButtonSettings;
                needToReload["livePackButton"] = true;
            }
            else
            {
                needToReload["livePackButton"] = false;
            }
        }

        /// <summary>
        /// Parses the changed JSON; new banner settings also replace url and lp.delay, including on
        /// a restored lp.
        /// </summary>
        void NeedToReload()
        {
            bool changeNeeded;

            if (needToReload.TryGetValue("livePackData", out changeNeeded))
            {

                if (changeNeeded)
                {
                    bannerData = JsonUtility.FromJson<LivePackData>(lpSettings);
                    url = bannerData.url;
                    lp.delay = bannerData.delay;
                }
            }

            if (needToReload.TryGetValue("livePackButton", out changeNeeded))
            {

                if (changeNeeded)
                {
                    buttonData = JsonUtility.FromJson<ButtonData>(lpButtonSettings);
                }
            }

        }

        /// <summary>
        /// Prepares sprite containers for the selected button and banner and, for each image, loads
        /// it from disk when PlayerPrefs holds the matching version, or starts a download
        /// otherwise; the ready flags are reset first and set again as images finish.
        /// </summary>
        void GetData()
        {
            spriteListHelper = new List<Dictionary<int, LivePackSpriteData>>();
            contentReady.buttonReady = contentReady.bannerReady = false;

            int helperIndex = 0;
            bool createNew = true;
            bool createNewButton = true;
            Dictionary<int, LivePackSpriteData> spriteDataHelper;

            #region Button data
            if (spriteData.TryGetValue(lp.button.id, out spriteDataHelper))
            {
                LivePackSpriteData spriteDataHelperSingle;
                if (spriteDataHelper.TryGetValue(0, out spriteDataHelperSingle))
                {
                    // An existing entry that has its sprite is dropped and recreated, so the image
                    // is loaded into a new container.
                    spriteData.Remove(lp.button.id);
                    AddNewHelperDict(helperIndex, lp.button.id);

                }
                else
                {
                    // An entry without index 0 is kept, and createNewButton false skips the cached
                    // load.
                    createNewButton = false;
                }
            }
            else
            {
                AddNewHelperDict(helperIndex, lp.button.id);
            }

            Debug.Log("Getting " + lp.button.spriteName);
            // The PlayerPrefs key is the sprite name and the value is the cached version; "-1" is
            // the default, and a failed cached load writes "-1" so the next attempt downloads.
            if (PlayerPrefs.GetString(lp.button.spriteName, "-1") == lp.button.spriteVersion)
            {
                if (createNewButton)
                {
                    try
                    {
                        LoadImage(lp.button.spriteName, 0, helperIndex, createNewButton);
                        // A button has a single image, so finishing index 0 of last index 0 marks
                        // it ready.
                        CheckIfDownloadsDone(0, 0, "button");
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        PlayerPrefs.SetString(lp.button.spriteName, "-1");
                        PlayerPrefs.Save();
                        Debug.Log(string.Format("Tried loading image {0} from cache. Something went wrong, try downloading.", lp.button.spriteName));
                        StartCoroutine(GetImage(url, lp.button.spriteName, 0, lp.button.spriteVersion, helperIndex, createNewButton, 0, "button"));
                    }
                }
            }
            else
            {
                Debug.Log(string.Format("Download image {0}", lp.button.spriteName));
                StartCoroutine(GetImage(url, lp.button.spriteName, 0, lp.button.spriteVersion, helperIndex, createNewButton, 0, "button"));
            }
            #endregion

            helperIndex += 1;

            #region Banner data
            if (spriteData.TryGetValue(lp.banner.id, out spriteDataHelper))
            {
                // A cached banner entry is reused only when it holds as many sprites as the banner
                // names; then nothing is loaded and the banner counts as ready.
                if (lp.banner.spriteNames.Count != spriteDataHelper.Count)
                {
                    spriteData.Remove(lp.banner.id);
                    AddNewHelperDict(helperIndex, lp.banner.id);
                }
                else
                {
                    createNew = false;
                    contentReady.bannerReady = true;
                }
            }
            else
            {
                AddNewHelperDict(helperIndex, lp.banner.id);
            }
            for (int i = 0; i < lp.banner.spriteNames.Count; i++)
            {
                if (PlayerPrefs.GetString(lp.banner.spriteNames[i], "-1") == lp.banner.spriteVersions[i])
                {
                    if (createNew)
                    {
                        try
                        {
                            LoadImage(lp.banner.spriteNames[i], i, helperIndex, createNew);
                            // The last index is Count - 1, so with three names bannerReady is set
                            // when index 2 finishes.
                            CheckIfDownloadsDone(i, lp.banner.spriteNames.Count - 1, "banner");
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                            PlayerPrefs.SetString(lp.banner.spriteNames[i], "-1");
                            PlayerPrefs.Save();
                            StartCoroutine(GetImage(url, lp.banner.spriteNames[i], i, lp.banner.spriteVersions[i], helperIndex, createNew, lp.banner.spriteNames.Count - 1, "banner"));
                        }
                    }
                }
                else
                {
                    StartCoroutine(GetImage(url, lp.banner.spriteNames[i], i, lp.banner.spriteVersions[i], helperIndex, createNew, lp.banner.spriteNames.Count - 1, "banner"));
                }
            }
            #endregion
        }

        /// <summary>
        /// The same new dictionary goes into the list and into spriteData, so sprites added by list
        /// position appear under the id; index must equal the list count before the add.
        /// </summary>
        void AddNewHelperDict(int index, string id)
        {
            spriteListHelper.Add(new Dictionary<int, LivePackSpriteData>());
            spriteData.Add(id, spriteListHelper[index]);
        }

        /// <summary>
        /// Downloads url plus name, writes the bytes to an img folder in the temporary cache, loads
        /// them into the sprite container and stores the version in PlayerPrefs so later runs load
        /// the cached file; a request error is only logged.
        /// </summary>
        public IEnumerator GetImage(string url, string name, int imageIndex, string version, int currentIndex, bool isNew, int maxIndex, string typeOfSprite)
        {
            WWW www = new WWW("http://" + url + name);
            string path = Application.temporaryCachePath + Path.DirectorySeparatorChar + "img" + Path.DirectorySeparatorChar;
            Debug.Log(string.Format("loading from: {0}", url + name));
            Debug.Log(string.Format("path to save: {0}", path));

            yield return www;
            if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(name))
            {
                try
                {
                    if (www.bytes != null)
                    {
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }

                        // GetCacheFilePath throws for a name that resolves outside the folder, and
                        // the catch below absorbs it.
                        File.WriteAllBytes(GetCacheFilePath(path, name), www.bytes);

                        LoadImage(name, imageIndex, currentIndex, isNew);

                        // The version is stored only after the image has loaded, so a file that
                        // fails to load is downloaded again next time.
                        PlayerPrefs.SetString(name, version);

                        Debug.Log(string.Format("Saving image at: {0}", path + name));
                        PlayerPrefs.Save();

                        CheckIfDownloadsDone(currentIndex, maxIndex, typeOfSprite);
                    }
                }
                catch
                {
                }
            }
            else
            {
                Debug.Log(www.error);
            }

            yield return null;
        }

        /// <summary>
        /// Builds a point-filtered sprite with a bottom-left pivot at one pixel per unit and stores
        /// it with its size under imageIndex in the container at currentIndex; isNew is not read,
        /// and a repeated imageIndex makes Dictionary.Add throw.
        /// </summary>
        private void LoadImage(string name, int imageIndex, int currentIndex, bool isNew)
        {
            Debug.Log(string.Format("Load image {0} from cache.", name));
            Sprite sprite = new Sprite();
            Texture2D texture = LoadTexture(name);
            texture.anisoLevel = 0;
            texture.filterMode = FilterMode.Point;
            sprite = Sprite.Create(texture,
                new Rect(0, 0, texture.width, texture.height),
                new Vector2(0f, 0f), 1f);

            spriteListHelper[currentIndex].Add(imageIndex, new LivePackSpriteData(sprite, texture.width, texture.height));
        }

        /// <summary>
        /// Reads the cached file and decodes it with Texture2D.LoadImage, which resizes the 2x2
        /// placeholder; returns null if decoding fails.
        /// </summary>
        public Texture2D LoadTexture(string name)
        {
            Texture2D texture;
            byte[] bytes;

            string path = Application.temporaryCachePath + Path.DirectorySeparatorChar + "img" + Path.DirectorySeparatorChar;
            bytes = File.ReadAllBytes(GetCacheFilePath(path, name));
            texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);

            if (texture.LoadImage(bytes))
                return texture;

            return null;
        }

        /// <summary>
        /// Resolves basePath plus name and requires the result to lie strictly inside basePath, so
        /// "a.png" passes while "../x.png" or an empty name throws ArgumentException.
        /// </summary>
        private static string GetCacheFilePath(string basePath, string name)
        {
            string baseFull = Path.GetFullPath(basePath);
            string fullPath = Path.GetFullPath(basePath + name);
            if (fullPath.Length <= baseFull.Length || !fullPath.StartsWith(baseFull, StringComparison.Ordinal))
                throw new ArgumentException(string.Format("Invalid image name: {0}", name));
            return fullPath;
        }

        bool IsGameReady()
        { 
            return Game.IsReady;
        }

        /// <summary>
        /// Waits in order for the game, for settings or a restorable saved pack, and for the value
        /// pack manager that the IAP check needs, then reloads.
        /// </summary>
        IEnumerator LoadData()
        {
            yield return new WaitUntil(() => IsGameReady());

            // CheckSettings runs every frame until it returns a non-empty value, reading the saved
            // pack again each time.
            yield return new WaitUntil(() => !string.IsNullOrEmpty(CheckSettings()));

            yield return new WaitUntil(() => ValuePackManager.instance != null);
            ReloadLivePacks();
            yield return null;
        }

        /// <summary>
        /// Marks one side ready when the finished index reaches the last index; unknown kinds are
        /// ignored.
        /// </summary>
        void CheckIfDownloadsDone(int currentInd, int maxInd, string typeOfSprite)
        {
            switch (typeOfSprite)
            {
                case "banner":
                    if (currentInd >= maxInd)
                        contentReady.bannerReady = true;
                    break;
                case "button":
                    if(currentInd >= maxInd)
                        contentReady.buttonReady = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns "2" when a saved pack was restored (the settings are then not read), "1" when
        /// both settings strings exist, and null to keep LoadData waiting.
        /// </summary>
        string CheckSettings()
        {
            if (!CheckPreviousSettingsOK())
            {
                lpSettings = GlobalSettings.GetString("livePackData");
                lpButtonSettings = GlobalSettings.GetString("livePackButton");
            }
            else
            {
                return "2";
            }

            if (lpSettings != null && lpButtonSettings != null)
            {
                return "1";
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Tries to restore the last shown pack, from PlayerPrefs first and then from the save
        /// collection; a click, a missing or unreadable entry or an expired pack means a new
        /// selection.
        /// </summary>
        bool CheckPreviousSettingsOK()
        {
            string selectorString = "_old";

            if (bannerWasClicked)
            {
                loadFromOld = false;
                return false;
            }

            string json = PlayerPrefs.GetString("livePackData" + selectorString, "nope");
            if (json == "nope" || string.IsNullOrEmpty(json))
            {
                json = null;
                if (DriftwoodIsland.Data.Collection.TryGetString("livePackData" + selectorString, out json))
                    json = (string)json.Clone();
                else
                {
                    loadFromOld = false;
                    return false;
                }
            }

            try
            {
                lp = JsonUtility.FromJson<LivePack>(json);
                lp.start = Hourglass.DateTimeFromString(lp._startStr);
            }
            catch
            {
                loadFromOld = false;
                return false;
            }

            // An expired pack still sets startNext so its delay holds; e.g. start 10:00, duration
            // 30 and delay 60 is expired at 10:40, and the next pack waits until 11:30.
            if (lp.start.Add(TimeSpan.FromMinutes(lp.banner.duration)) < Hourglass.ProjectedNow)
            {
                startNext = Hourglass.DateTimeFromString(lp._startNext);
                loadFromOld = false;
                return false;
            }

            startNext = Hourglass.DateTimeFromString(lp._startNext);
            // The url saved with the pack is used for its images.
            url = PlayerPrefs.GetString("livePackData_url", null);
            loadFromOld = true;

            return true;
        }

        /// <summary>
        /// Handles a popup button press: ITEM grants the item and IAP starts a purchase, and both
        /// report a click, while other types are only logged; the countdown stops and both views
        /// hide in every case.
        /// </summary>
        public void Clicked(int number, LivePackPayLoad livePackPayLoad)
        {
            switch (livePackPayLoad.lpType)
            {
                case LivePackType.ITEM:
                    Debug.Log(string.Format("get {0} gems", livePackPayLoad.payload));
                    ConsumeItem(livePackPayLoad.payload);

                    IncrementClicked();

                    break;
                case LivePackType.IAP:

                    Debug.Log(string.Format("get iap {0}", livePackPayLoad.payload));

                    BuyIap(livePackPayLoad.payload);

                    IncrementClicked();

                    break;
                case LivePackType.BUYSURVIVOR:

                    Debug.Log(string.Format("get survivor {0}", livePackPayLoad.payload));
                    break;
                case LivePackType.STORY:

                    Debug.Log(string.Format("get story {0}", livePackPayLoad.payload));
                    break;
                case LivePackType.LINK:
                    Debug.Log(string.Format("get link {0}", livePackPayLoad.payload));
                    break;
                case LivePackType.PLAYFABITEM:
                    Debug.Log(string.Format("get playfabitem {0}", livePackPayLoad.payload));
                    break;
                default:
                    break;
            }
            if (updateTimers != null)
                StopCoroutine(updateTimers);
            livePackButton.Hide();
            livePackView.Hide();
        }

        void IncrementClicked()
        {
            LivePackEventHandler.SendClickEvent(lp.banner.id, lp.button.id);
        }

        /// <summary>
        /// Adds one to the view count stored under id + "_repeat" in PlayerPrefs and the save; -999
        /// means neither holds a value and stores 1, and a stored 2 becomes 3.
        /// </summary>
        void IncrementRepeat(string customId = null)
        {
            string id;

            if (customId == null)
            {
                id = lp.banner.id + "_repeat";
            }
            else
            {
                id = customId + "_repeat";
            }

            // -999 is the missing-value marker here; RepeatsOk reads the same key with its own
            // default.
            int viewed = PlayerPrefs.GetInt(id, -999);
            if (viewed == -999 && !DriftwoodIsland.Data.Collection.TryGetInt(id, out viewed))
                viewed = -999; //not even in the save = never seen before

            if (viewed != -999)
            {
                viewed++;
                PlayerPrefs.SetInt(id, viewed);
                DriftwoodIsland.Data.Collection.TrySetInt(id, viewed);
            }
            else
            {
                PlayerPrefs.SetInt(id, 1);
                DriftwoodIsland.Data.Collection.TrySetInt(id, 1);
            }
        }

        /// <summary>
        /// Grants the amount in payload[1], parsed as an invariant-culture float, of the item named
        /// by payload[0] and marks the pack clicked; an unknown item changes nothing.
        /// </summary>
        void ConsumeItem(List<string> payload)
        {
            DriftwoodIsland.Data.Item itemToChange = null;

            string s = payload[0];
            if (s != null)
            {
                itemToChange = Collection.GetObject<DriftwoodIsland.Data.Item>(s);
            }

            if (itemToChange != null)
            {
                s = null;
                s = payload[1];
                float count = float.Parse(s, CultureInfo.InvariantCulture);

                itemToChange.Change(new DriftwoodIsland.Data.Change { current = count }, DriftwoodIsland.Logic.ResourceChangeType.Gain, "LivePack Gain", null);

                bannerWasClicked = true;
            }

        }

        /// <summary>
        /// Starts a purchase of the first sku and marks the pack clicked, so the saved pack is not
        /// restored.
        /// </summary>
        public void BuyIap(List<string> payload)
        {
            foreach (string payItem in payload)
            {
                Debug.Log(payItem);
            }
            if (payload != null)
            {
                BillingManager.instance.Purchase(payload[0]);
                bannerWasClicked = true;
            }
        }
    }
}
