/*
 * Runs the value pack offers: a sequence of standard packs offered one after another for a set
 * time each, plus daily and gem packs and a daily reward. Once the game is ready, a coroutine
 * reschedules the sequence on each tick when needed and decides which standard pack is discounted
 * now. It then refreshes the offer view and the button badge, waking each minute or each second
 * depending on how soon the current offer ends. Each pack's settings persist its start, end,
 * bought and discounted state, which the manager loads, changes and saves. A successful purchase
 * reschedules the remaining packs from now.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DriftwoodIsland.Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DriftwoodIsland.Logic {
    /// <summary>
    /// One purchasable pack: its inspector data, shop views and persisted settings. Subclasses
    /// supply titles, contents, a person and a bought condition.
    /// </summary>
    [Serializable]
    public class ValuePackData {
        [SerializeField]
        protected string name = string.Empty;
        protected const int BUNDLE_TRANSLATION_ID = 345;

        /// <summary>
        /// Persisted state read by Load under the pack's name and written by Save. The manager
        /// rewrites its start, end, duration, isOld and isDiscounted.
        /// </summary>
        public ValuePackSettings settings;
        [SerializeField]
        protected string storeSKU;

        /// <summary>
        /// Discount text that is returned only while settings.isDiscounted is set.
        /// </summary>
        [SerializeField]
        private string _discount;
        public bool hasDiscount = false;
        public Sprite buttonSprite;

        /// <summary>
        /// The row created in the shop by UpdateShopItem, and removed by it once the pack is
        /// bought.
        /// </summary>
        [HideInInspector]
        public ValuePackShopItem shopItem;
        [HideInInspector]
        public ValuePackContent content;

        public ValuePackShopItem shopItemPrefab;
        public ValuePackContent contentPrefab;

        /// <summary>
        /// Which view OnPurchase animates; it is not serialized, so it isn't kept between sessions.
        /// </summary>
        [NonSerialized]
        public ValuePackUseType UseType;

        /// <summary>
        /// Both the plain sku and its ".discount" variant, so a lookup by either finds the pack;
        /// for example, "pack_a" gives "pack_a" and "pack_a.discount".
        /// </summary>
        public virtual List<string> SkuList { get { return new List<string> { storeSKU, String.Format("{0}.discount", storeSKU) }; } }
        /// <summary>
        /// The discounted sku is used only while the discount window is open.
        /// </summary>
        public virtual string Sku { get { return settings.isDiscounted ? String.Format("{0}.discount", storeSKU) : String.Format("{0}", storeSKU); } }

        public string BundleName { get { return name; } }
        public virtual string BundleTitle { get { return string.Empty; } }
        public virtual string BundleDescription { get { return string.Empty; } }
        public virtual Person Person { get { return null; } }
        public virtual List<PackItemData> PackItems { get { return null; } }

        public virtual string Price { get { return GetPrice(Sku); } }
        /// <summary>
        /// Uses a localized fallback text when billing has no product for the sku. Otherwise it is
        /// "price currency" in upper case, with RUB shown as the ruble sign; for example, 4.99 in
        /// USD gives "4.99 USD".
        /// </summary>
        protected string GetPrice(string sku) {
            var product = BillingManager.instance.GetProductWithSku(sku);
            var price = Localization.Get(206);
            if (product != null && product.product != null) {
                var localizedPrice = product.product.metadata.localizedPrice;
                var currency = product.product.metadata.isoCurrencyCode;
                if (currency == "RUB") {
                    currency = "₽";
                }
                price = String.Format("{0} {1}", localizedPrice, currency).ToUpper();
            }
            return price;
        }
        public virtual string Discount { get { return settings.isDiscounted ? _discount : string.Empty; } }
        
        /// <summary>
        /// Lets a subclass report the pack as bought from game state; the base never does.
        /// </summary>
        protected virtual bool BoughtCondition() {
            return false;
        }
        /// <summary>
        /// Latches isBought to true once the condition holds; nothing here sets it back to false.
        /// </summary>
        public virtual bool IsBought {
            get {
                if (BoughtCondition()) {
                    settings.isBought = true;
                }
                return settings.isBought;
            }
        }

        public virtual void Save() {
            settings.WriteSettings();
        }
        /// <summary>
        /// Reads the saved settings and then recomputes the discount through the manager, so
        /// ValuePackManager.instance must already be set.
        /// </summary>
        public virtual void Load() {
            settings.ReadSettings(name);
            ValuePackManager.instance.UpdateDiscount(this);
        }
        public virtual void Init() {
            Load();
        }
        
        /// <summary>
        /// Called after a successful purchase; the base does nothing.
        /// </summary>
        public virtual void OnPurchase(string sku) {
        }
    }

    /// <summary>
    /// The scene's value pack controller, reached through instance.
    /// </summary>
    public class ValuePackManager : MonoBehaviour {
        #region Editor
        [Header("Editor (testing only)")]
        [SerializeField]
        private bool fakeDays = false;
        #endregion
        
        /// <summary>
        /// Set once the update loop has passed its ready check; until then OnPurchase runs only the
        /// pack's own hook.
        /// </summary>
        private bool _isInitialized;
        #region Inspector
        [Header("Shop")]
        [SerializeField]
        private RectTransform shopContainer;

        [Header("Button")]
        [SerializeField]
        private ValuePackButton button;

        [Header("View")]
        [SerializeField]
        private ValuePackView packView;

        [Header("Main View")]
        [SerializeField]
        private ValueOfferView offerView;

        [Header("Manager Settings")]
        [SerializeField]
        private bool shouldAutoShowPack = false;

        [Header("Value Pack Data")]
        [SerializeField]
        private ValuePackOneData valuePackOne;
        [SerializeField]
        private ValuePackOneData valuePackOneWeak;
        [SerializeField]
        private ValuePackTwoData valuePackTwo;
        [SerializeField]
        private ValuePackThreeData valuePackThree;
        [SerializeField]
        private ValuePackFourData valuePackFour;
        [SerializeField]
        private ValuePackFiveData valuePackFive;
        [SerializeField]
        private ValuePackSixData valuePackSix;
        [SerializeField]
        private ValuePackSevenData valuePackSeven;
        [SerializeField]
        private ValuePackEightData valuePackEight;
        [SerializeField]
        private ValuePackNineData valuePackNine;
        [SerializeField]
        private ValuePackNineData valuePackNineWeak;

        [Header("Daily Pack Data ")]
        [SerializeField]
        private ValuePackDailyData valuePackDaily;
        
        [Header("Daily Reward Data")]
        [SerializeField]
        private Sprite rewardIcon;
        /// <summary>
        /// Default daily reward content, parsed when GlobalSettings has no "dailyRewardContent".
        /// </summary>
        private string dailyContentFallback = @"{
  ""Rewards"": [
    {
      ""Resource"": {
        ""Chance"": 20,
        ""Amount"": 10
      },
      ""Gem"": {
        ""Chance"": 20,
        ""Amount"": 5
      },
      ""Essence"": {
        ""Chance"": 60,
        ""Amount"": 10
      }
    },
    {
      ""Resource"": {
        ""Chance"": 20,
        ""Amount"": 15
      },
      ""Gem"": {
        ""Chance"": 20,
        ""Amount"": 10
      },
      ""Essence"": {
        ""Chance"": 60,
        ""Amount"": 40
      }
    },
    {
      ""Resource"": {
        ""Chance"": 20,
        ""Amount"": 30
      },
      ""Gem"": {
        ""Chance"": 20,
        ""Amount"": 20
      },
      ""Essence"": {
        ""Chance"": 60,
        ""Amount"": 100
      }
    }
  ],
  ""Order"": ""0011111122""
}";
        
        [Header("Gem Pack Data")]
        [SerializeField]
        private ValuePackGemData valuePackGems;
        #endregion
        
        /// <summary>
        /// Every pack, including the weak, daily and gem packs, searched by sku or name.
        /// </summary>
        private List<ValuePackData> catalog = new List<ValuePackData>();
        /// <summary>
        /// The timed sequence in offer order, built once by InitPackList; it stays null until the
        /// update loop passes its ready check.
        /// </summary>
        private List<ValuePackData> standardList;

        public static ValuePackManager instance;

        /// <summary>
        /// What the offer view and button show, recomputed by UpdateContent.
        /// </summary>
        private ValuePackData _currentStandard;
        private ValuePackDailyData _currentDaily;
        private ValuePackGemData _currenGems;
        /// <summary>
        /// Created once; its content is reloaded each time Load runs.
        /// </summary>
        private DailyReward _currentReward = new DailyReward();
        
        private void Awake() {
            instance = this;
            catalog = new List<ValuePackData> { valuePackEight, valuePackOne, valuePackOneWeak, valuePackTwo, valuePackThree, valuePackFour, valuePackFive, valuePackSix, valuePackSeven, valuePackNine, valuePackNineWeak, valuePackDaily, valuePackGems};

            // The button opens the offer view and the pack view buys. Load runs on each settings
            // update, and every game change restarts the update loop.
            button.onClick.AddListener(ShowOfferView);
            packView.onBuy.AddListener(Buy);
            // Collecting the daily reward refreshes the content at once, so the badge drops its
            // reward count.
            _currentReward.OnComplete = OnCollected;
            GlobalSettings.OnUpdate.AddListener(Load);
            Game.OnGameChanged.AddListener(OnGameReady);
        }
        private void OnCollected() {
            UpdateContent();
        }
        /// <summary>
        /// Builds fresh objects and overwrites them from JSON: the content from settings or the
        /// fallback, the data from settings, and the info from the saved "dailyReward" string when
        /// present. The same data object goes to both the daily and the gem pack.
        /// </summary>
        private void Load() {
            var content = new DailyRewardContent();
            var info = new DailyRewardInfo();
            var data = new DailyRewardData();

            JsonUtility.FromJsonOverwrite(GlobalSettings.GetString("dailyRewardContent", dailyContentFallback), content);
            JsonUtility.FromJsonOverwrite(GlobalSettings.GetString("dailyRewardData"), data);

            if (Collection.TryGetString("dailyReward", out var dataInfo)) {
                JsonUtility.FromJsonOverwrite(dataInfo, info);
            }

            if (content != null && info != null && data != null) {
                _currentReward.Load(content, info, data);
            }

            valuePackDaily.Data = data;
            valuePackGems.Data = data;
        }
        /// <summary>
        /// Restarts the loop whether the game became ready or not; stopping first keeps only one
        /// loop running.
        /// </summary>
        private void OnGameReady(bool isReady) {
            if (_updateTimeCoroutine != null) {
                StopCoroutine(_updateTimeCoroutine);
                _updateTimeCoroutine = null;
            }

            _updateTimeCoroutine = StartCoroutine(UpdateTime());
        }

        #region Timers
        /// <summary>
        /// Inits each standard pack, finds the start of the first unbought one, and measures the
        /// whole cycle. If that cycle plus the repeat delay has passed, every unbought pack is
        /// rescheduled from now. For example, start 10:00, two unbought packs, duration 3600 s and
        /// delay 600 s give a limit of 8400 s; with a repeat delay of 1800 s, any time after 12:50
        /// forces a new cycle. Errors are logged and swallowed so the update loop keeps going.
        /// </summary>
        public void TryToResetTimers(bool force = false) {
            try {
                for (int i = 0; i < standardList.Count; i++) {
                    standardList[i].Init();
                }

                var limit = 0;
                var lastDelay = 0d;
                lastDelay = GlobalSettings.GetValue(GlobalSettings.Category.VALUE_PACK_REPEAT_CYCLE_DELAY);
                // A forced call starts from now, and the final Calculate reschedules every
                // unbought pack.
                var start = force ? Hourglass.ProjectedNow : FindStart();
                // This first pass already marks the packs as old and saves them, so FindStart has
                // to run before it.
                limit = Calculate();
                if (start.AddSeconds(limit).AddSeconds(lastDelay) < Hourglass.ProjectedNow) {
                    force = true;
                }

                Calculate(force);

            } catch (Exception e) {
                Debug.LogException(e);
            }
        }
        /// <summary>
        /// The saved start of the first unbought pack in sequence order, or now when all are
        /// bought.
        /// </summary>
        private DateTime FindStart() {
            var start = Hourglass.ProjectedNow;
            for (int i = 0; i < standardList.Count; i++) {
                standardList[i].Load();
                if (standardList[i].settings.isBought) {
                    continue;
                } else {
                    start = standardList[i].settings.start;
                    break;
                }
            }
            return start;
        }
        /// <summary>
        /// Lays the unbought packs end to end, each followed by the delay; bought packs add no
        /// time. Once a pack not yet marked old appears, force stays on, so that pack and every
        /// later one get new starts. Otherwise the saved start is kept and only duration and end
        /// follow the current settings. For example, forced at 12:00 with 3600 s duration and 600 s
        /// delay, the first pack runs 12:00–13:00 and the second 13:10–14:10, with 8400 returned.
        /// </summary>
        private int Calculate(bool force = false) {
            var total = 0;
            defaultDuration = GlobalSettings.GetValue(GlobalSettings.Category.VALUE_PACK_DISCOUNT_DURATION);
            defaultDelay = GlobalSettings.GetValue(GlobalSettings.Category.VALUE_PACK_DISCOUNT_DELAY);
            for (int i = 0; i < standardList.Count; i++) {
                var current = standardList[i];
                current.Load();
                if (current.settings.isBought) {
                    continue;
                }

                force |= !current.settings.isOld;
                current.settings.isOld = true;

                if (force) {
                    current.settings.start = Hourglass.ProjectedNow + TimeSpan.FromSeconds(total);
                }
                current.settings.duration = TimeSpan.FromSeconds(defaultDuration);
                current.settings.end = current.settings.start + current.settings.duration;
                
                standardList[i].Save();

                total += (defaultDelay + defaultDuration);
            }
            return total;
        }
        
        #endregion
        #region Search
        /// <summary>
        /// The first catalog pack whose sku list contains the sku, skipping null entries and empty
        /// lists; null if none matches.
        /// </summary>
        public ValuePackData GetValuePackBySku(string sku) {
            foreach (var current in catalog) {
                if (current == null || current.SkuList == null || current.SkuList.Count == 0) {
                    continue;
                }

                foreach (var item in current.SkuList) {
                    if (item == sku) {
                        return current;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// The first catalog pack with that bundle name, or null.
        /// </summary>
        public ValuePackData GetValuePackByName(string name) {
            foreach (var current in catalog) {
                if (current.BundleName == name) {
                    return current;
                }
            }

            return null;
        }

        #endregion

        #region Views
        public void ShowOfferView() {
            offerView.UpdateContent(_currentStandard, _currentDaily, _currentReward, _currenGems);
            // Passing seen as true clears the saved pack badge counts, since the player is now
            // looking at the offers.
            UpdateButton(_currentStandard, _currentDaily, _currentReward, _currenGems, true);
            offerView.Show();
        }
        /// <summary>
        /// Each call makes a new instance of the content prefab for the pack view.
        /// </summary>
        public void View(ValuePackData valuePackData) {
            var content = Instantiate(valuePackData.contentPrefab);
            packView.Show(content, valuePackData);
        }
        #endregion
        #region Buy
        /// <summary>
        /// A pack whose sku is null or empty is not bought.
        /// </summary>
        public void Buy(ValuePackData valuePackData) {
            var sku = valuePackData.Sku;
            if (!String.IsNullOrEmpty(sku)) {
                Buy(valuePackData, sku);
            }
        }
        public void Buy(ValuePackData valuePackData, string sku) {
            ShopManager.instance.Purchase(valuePackData, sku);
        }
        #endregion

        public ValuePackShopItem AddShopItem(ValuePackShopItem prefab) {
            if (prefab == null) {
                return null;
            }
            // Parented with worldPositionStays false, so the item keeps its prefab layout inside
            // the container.
            GameObject newObj = Instantiate(prefab.gameObject);
            ValuePackShopItem shopItem = newObj.GetComponent<ValuePackShopItem>();

            shopItem.transform.SetParent(shopContainer, false);

            if (shopContainer.childCount > 0) {
                shopContainer.gameObject.SetActive(true);
            }

            return shopItem;
        }
        public void RemoveShopItem(ValuePackShopItem shopItem) {
            if (shopItem == null) {
                return;
            }

            shopItem.onBuy.RemoveAllListeners();
            shopItem.onMore.RemoveAllListeners();
            // DestroyImmediate removes the child at once, so the childCount check below already
            // sees it gone and can hide an empty container.
            DestroyImmediate(shopItem.gameObject);

            if (shopContainer.childCount == 0) {
                shopContainer.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Keeps a pack's shop row in step with its bought flag: it is created for an unbought pack
        /// without one, refreshed while unbought, and removed once bought. Removing each listener
        /// before adding it keeps a single subscription.
        /// </summary>
        public void UpdateShopItem(ValuePackData valuePackData) {
            if (valuePackData.shopItemPrefab == null) {
                return;
            }

            if (valuePackData.shopItem == null && !valuePackData.settings.isBought) {
                valuePackData.shopItem = AddShopItem(valuePackData.shopItemPrefab);
                if (valuePackData.shopItem != null) {
                    valuePackData.shopItem.onBuy.RemoveListener(Buy);
                    valuePackData.shopItem.onBuy.AddListener(Buy);
                    valuePackData.shopItem.onMore.RemoveListener(View);
                    valuePackData.shopItem.onMore.AddListener(View);
                }
            }

            if (valuePackData.shopItem != null && !valuePackData.settings.isBought) {
                valuePackData.shopItem.UpdateContent(valuePackData);
            }

            if (valuePackData.shopItem != null && valuePackData.settings.isBought) {
                RemoveShopItem(valuePackData.shopItem);
                valuePackData.shopItem = null;
            }

        }
        /// <summary>
        /// The loop starts only in a ready game that isn't saving, with the new buyer pack enabled.
        /// </summary>
        private bool CheckConditions() {
            return Game.IsReady && !Game.IsSaving && Collection.World.UseNewBuyerPack;
        }

        /// <summary>
        /// Runs once. The order here is the offer order, and Distinct drops repeated references if
        /// the same data is assigned to two fields. The daily and gem packs are initialised here
        /// too.
        /// </summary>
        private void InitPackList() {
            if (standardList != null) {
                return;
            }

            standardList = new List<ValuePackData>();
            standardList.Add(valuePackEight);
            standardList.Add(valuePackOne);
            standardList.Add(valuePackTwo);
            standardList.Add(valuePackThree);
            standardList.Add(valuePackFour);
            standardList.Add(valuePackFive);
            standardList.Add(valuePackSix);
            standardList.Add(valuePackSeven);
            standardList = standardList.Distinct().ToList();

            valuePackDaily.Init();
            valuePackGems.Init();
        }

        /// <summary>
        /// Restarts the update loop so its next pass runs at once.
        /// </summary>
        public void Refresh() {
            if (instance == null) {
                return;
            }

            if (_updateTimeCoroutine != null) {
                StopCoroutine(_updateTimeCoroutine);
                _updateTimeCoroutine = null;
            }

            _updateTimeCoroutine = StartCoroutine(UpdateTime());
        }
        private Coroutine _updateTimeCoroutine;
        private int defaultDuration;

        private int defaultDelay;
        private WaitForSeconds _waitMin, _waitSec;
        /// <summary>
        /// Waits for the ready check, then loops forever: reset timers, update content, then sleep
        /// 60 s when at least a whole hour remains until the current standard offer ends, else 1 s.
        /// For example, 2 h 30 min left floors to 2 and waits a minute, while 59 min floors to 0
        /// and waits a second.
        /// </summary>
        IEnumerator UpdateTime() {
            _waitMin = new WaitForSeconds(60);
            _waitSec = new WaitForSeconds(1);
            
            yield return new WaitUntil(CheckConditions);
            InitPackList();

            _isInitialized = true;

            while (true) {
                TryToResetTimers();

                var diffToEnd = UpdateContent();
                yield return Mathf.FloorToInt((float)diffToEnd.TotalHours) > 0 ? _waitMin : _waitSec;
            }
        }

        /// <summary>
        /// The badge count is the sum of 0/1 flags for the standard, daily and gem packs plus the
        /// uncollected reward. A pack's flag becomes 1 only when a new bundle name or timestamp
        /// appears while its saved count is 0. It then stays 1 through the saved count until the
        /// offer view is opened. Icons are listed as standard, daily, gems, then the reward icon.
        /// </summary>
        private void UpdateButton(ValuePackData standard, ValuePackDailyData daily, DailyReward reward, ValuePackGemData gems, bool seen) {
            var total = 0;
            int dailyDay;
            int gemsDay;
            var seenDaily = 0;
            var seenGems = 0;
            var seenStandard = 0;
            var seenReward = 0;
            var list = new List<Sprite>();

            button.UpdateTime(standard);
            seenReward = reward.State.isCollected ? 0 : 1;

            // When seen, all pack counts are saved as 0, and the badge shows only the reward flag
            // with only the reward icon.
            if (seen) {
                seenGems = 0;
                seenStandard = 0;
                seenDaily = 0;
                Collection.TrySetInt("btn_seen_gems_count", seenGems);
                Collection.TrySetInt("btn_seen_standard_count", seenStandard);
                Collection.TrySetInt("btn_seen_daily_count", seenDaily);
                
                total = seenStandard + seenDaily + seenReward + seenGems;

                list.Add(rewardIcon);

                button.UpdateContent(list, total);
                return;
            }

            if (standard != null && standard.IsBought == false) {
                string lastSeenPack = null;
                Collection.TryGetString("btn_seen_standard_value", out lastSeenPack);
                Collection.TryGetInt("btn_seen_standard_count", out seenStandard);
                // For example, with "pack_a" last seen and count 0, a current "pack_b" saves
                // "pack_b" and sets the count to 1; later ticks read back 1 until it is seen.
                if (lastSeenPack != standard.BundleName && seenStandard == 0) {
                    Collection.TrySetString("btn_seen_standard_value", standard.BundleName);
                    seenStandard = 1;
                }
                list.Add(standard.buttonSprite);
            } else {
                seenStandard = 0;
            }

            if (daily != null && daily.Data != null && daily.IsBought == false) {
                Collection.TryGetInt("btn_seen_daily_count", out seenDaily);
                Collection.TryGetInt("btn_seen_daily_value", out dailyDay);
                if (dailyDay != daily.Data.timestamp && seenDaily == 0) {
                    Collection.TrySetInt("btn_seen_daily_value", daily.Data.timestamp);
                    seenDaily = 1;
                }
                list.Add(daily.buttonSprite);
            } else {
                seenDaily = 0;
            }
            if(gems != null && gems.Data != null && gems.IsBought == false) {
                Collection.TryGetInt("btn_seen_gems_count", out seenGems);
                Collection.TryGetInt("btn_seen_gems_value", out gemsDay);
                if (gemsDay != gems.Data.timestamp && seenGems == 0) {
                    Collection.TrySetInt("btn_seen_gems_value", gems.Data.timestamp);
                    seenGems = 1;
                }
                list.Add(gems.buttonSprite);
            } else {
                seenGems = 0;
            }
            
            total = seenStandard + seenDaily + seenReward + seenGems;
            Collection.TrySetInt("btn_seen_standard_count", seenStandard);
            Collection.TrySetInt("btn_seen_daily_count", seenDaily);
            Collection.TrySetInt("btn_seen_gems_count", seenGems);

            list.Add(rewardIcon);

            button.UpdateContent(list, total);
        }
        /// <summary>
        /// Opens the pack view on its own at most once per day for a currently discounted standard
        /// pack. It does so only while the new buyer pack and auto show are both on.
        /// </summary>
        private void AutoShowPack(ValuePackData data) {
            if (!Collection.World.UseNewBuyerPack) {
                return;
            }
            if (!shouldAutoShowPack) {
                return;
            }

            if (data == null) {
                return;
            }
            if (!data.hasDiscount) {
                return;
            }
            if (!data.settings.isDiscounted) {
                return;
            }

            var seenDay = -1;
            // "vpds" stores the day of the month of the last automatic show.
            Collection.TryGetInt("vpds", out seenDay);
            if (seenDay != Hourglass.ProjectedNow.Day) {
                seenDay = Hourglass.ProjectedNow.Day;
                Collection.TrySetInt("vpds", seenDay);
                View(data);
            }
        }
        /// <summary>
        /// Recomputes and saves each standard pack's discount. The last discounted unbought pack in
        /// sequence order becomes current, and the time to its end is returned; with none current,
        /// it waits 3 hours. The daily and gem packs follow, and Load reloads the reward data. Each
        /// of the two is then hidden once bought unless it is endless, before the view and button
        /// refresh.
        /// </summary>
        private TimeSpan UpdateContent() {
            var nextTickIn = TimeSpan.FromHours(3);
            _currentStandard = null;
            _currentDaily = null;
            _currenGems = null;

            for (int i = 0; i < standardList.Count; i++) {
                var data = standardList[i];
                UpdateDiscount(data);
            
                data.Save();

                if (data.settings.isDiscounted && data.settings.isBought == false) {
                    _currentStandard = data;
                    nextTickIn = data.settings.end - Hourglass.ProjectedNow;
                }
            }

            AutoShowPack(_currentStandard);

            UpdateDiscount(valuePackDaily);
            valuePackDaily.Save();

            UpdateDiscount(valuePackGems);
            valuePackGems.Save();

            Load();
            
            _currentDaily = valuePackDaily.IsBought && valuePackDaily.IsEndless == false ? null : valuePackDaily;
            _currenGems = valuePackGems.IsBought && valuePackGems.IsEndless == false ? null : valuePackGems;

            offerView.UpdateContent(_currentStandard, _currentDaily, _currentReward, _currenGems);
            UpdateButton(_currentStandard, _currentDaily, _currentReward, _currenGems, false);

            return nextTickIn;
        }
        #region Discounted Check
        /// <summary>
        /// Only packs with hasDiscount are touched; others keep whatever isDiscounted held. A pack
        /// is discounted when it is unbought and start ≤ now ≤ end. For example, with start 12:00
        /// and end 13:00, 12:30 gives true and 13:01 gives false.
        /// </summary>
        public void UpdateDiscount(ValuePackData valuePack) {
            if (!valuePack.hasDiscount) {
                return;
            }

            valuePack.settings.isDiscounted = true;
            var durationToEnd = TimeSpan.Zero;
            durationToEnd = valuePack.settings.end - Hourglass.ProjectedNow;

            var durationFromStart = Hourglass.ProjectedNow - valuePack.settings.start;
            valuePack.settings.isDiscounted &= !valuePack.settings.isBought;
            valuePack.settings.isDiscounted &= durationToEnd >= TimeSpan.Zero;
            valuePack.settings.isDiscounted &= durationFromStart >= TimeSpan.Zero;
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Failed purchases and a null pack are ignored, and the pack's own hook runs first. Once
        /// the loop is running, the remaining unbought packs are rescheduled from now. A pack with
        /// a person then animates on the view it was bought from, and the content refreshes so the
        /// bought pack drops out.
        /// </summary>
        public void OnPurchase(bool SUCCESS, ValuePackData valuePack, string sku) {
            if (!SUCCESS) {
                return;
            }
            if (valuePack == null) {
                return;
            }

            valuePack.OnPurchase(sku);

            if (_isInitialized) {
                TryToResetTimers(true);
                if (valuePack.Person != null) {
                    switch (valuePack.UseType) {
                        case ValuePackUseType.BUY_FROM_SHOP_ITEM:
                            if (valuePack.shopItem != null) {
                                valuePack.shopItem.StartBuyAnimation(valuePack.Person);
                            }
                            break;
                        case ValuePackUseType.BUY_FROM_VIEW:
                            packView.StartBuyAnimation(valuePack.Person);
                            break;
                    }
                }

                UpdateContent();
            }
        }
        #endregion
    }
}
