/*
 * Holds one lazily created Collection behind static accessors that expose the session's GameData,
 * the CookBook of wants, a sprite table keyed by name and a record of completed triggers. Objects
 * live in two indexes that AddObject and RemoveObject keep in step: GameData.Objects by id and
 * GameData.Groups by group name. Wants are int-keyed in CookBook.Wants, with CookBook.Triggers
 * mapping each trigger to want ids and ReverseTriggers mapping each want id back to its triggers.
 * RemoveTriggers moves ids into CompletedTriggers, which the upgrade helpers read for finished
 * builds. Assign GameData before using accessors that read it, and assign CookBook before
 * ResetWant, because that setter takes the original amount snapshots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Debug = DriftwoodIsland.Services.Debug;
using DriftwoodIsland;
using DriftwoodIsland.Logic;

namespace DriftwoodIsland.Data
{
    /// <summary>
    /// Session-wide data hub; nearly all members are static and route through the single instance
    /// returned by Instance.
    /// </summary>
    public class Collection
    {
        /// <summary>
        /// Created on first read of Instance, outside any lock; some static members read this field
        /// directly and need it to exist already.
        /// </summary>
        private static Collection instance;
        /// <summary>
        /// Guards the GameData getter and setter, the settings string and int dictionaries and the
        /// GetGameData clone, so these never overlap with one another.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// locker flags
        /// </summary>
        private bool isUpgrading;
        /// <summary>
        /// Raised by the GameData setter while Factory.Upgrade runs and cleared at the end of every
        /// assignment.
        /// </summary>
        private bool isGameDataLoaded;
        private bool isCookBookLoaded;
        /// <summary>
        /// Chooses between Factory.Upgrade and want registration when GameData is next assigned;
        /// that setter resets it to false afterwards.
        /// </summary>
        private bool doUpgrade;
        private bool isNewGame;
        private bool isCreatingCookbok;
        /// <summary>
        /// Suffix that FindIcon tries first, as "{id}_{flavor}", before the plain id.
        /// </summary>
        private string flavor;
        /// <summary>
        /// Set to GEM_COST_FULL or GEM_COST_HALF by the GameData setter when CookBook.Tag is empty.
        /// </summary>
        public string abTest_GemCost;
        /// <summary>
        /// Settings string key that stores the chosen gem cost variant, so later GameData
        /// assignments reuse it.
        /// </summary>
        public const string GEM_COST_AB_TEST = "gemCostAbTest";
        public const string GEM_COST_FULL = "G";
        public const string GEM_COST_HALF = "H";
        /// <summary>
        /// Deep clones of each want's Amount, keyed by the want's string Id and rebuilt on every
        /// CookBook assignment; ResetWant restores amounts from here.
        /// </summary>
        private Dictionary<string, Amount> _originalWantsAmounts;
        /// End of locker flag region

        /// <summary>
        /// Data setter and getter logic.
        /// </summary>
        private SaveLoad _saveLoad;
        private Factory _factory;
        private Filter _filter;
        private GameData _gameData;
        private CookBook _cookBook;
        private Dictionary<string, Sprite> _sprites;
        /// <summary>
        /// Maps a trigger string to the int ids of wants that RemoveTriggers took off that trigger;
        /// the upgrade helpers look entries up by build Id.
        /// </summary>
        private Dictionary<string, List<int>> _completedTriggers;

        /// <summary>
        /// Builds every component empty; the static GameData and CookBook setters later swap in
        /// loaded data, with their side effects.
        /// </summary>
        public Collection ()
        {
            _factory = new Factory ();
            _filter = new Filter ();
            _gameData = new GameData ();
            _cookBook = new CookBook ();
            _saveLoad = new SaveLoad ();
            _gameData = new GameData ();
            _cookBook = new CookBook ();
            _sprites = new Dictionary<string, Sprite> ();
            _completedTriggers = new Dictionary<string, List<int>> ();
        }

        #region "Flavor Utilities"
        /// <summary>
        /// Setting a new flavor changes which sprites FindIcon and GetIcon return; the setter asks
        /// PeopleView to refresh only when the game and that view exist.
        /// </summary>
        public static string Flavor {
            get{
                return Instance.flavor;
            }
            set{
                Instance.flavor = value;

                if (Game.Instance != null && Game.PeopleView != null) {
                    Game.PeopleView.Refresh ();
                }
            }
        }
        #endregion


        #region locker getter and setters
        public static bool IsUpgrading{
            get {
                return Instance.isUpgrading;
            }
            set {
                Instance.isUpgrading = value;
            }
        }

        public static bool IsCreatingCookbok{
            get {
                return Instance.isCreatingCookbok;
            }
            set {
                Instance.isCreatingCookbok = value;
            }
        }

        public static bool IsNewGame{
            get {
                return Instance.isNewGame;
            }
            set {
                Instance.isNewGame = value;
            }
        }

        /// <summary>
        /// Must be set before GameData is assigned to take effect, since only that setter reads it.
        /// </summary>
        public static bool DoUpgrade{
            get {
                return Instance.doUpgrade;
            }
            set {
                Instance.doUpgrade = value;
            }
        }

        public static bool IsGameDataLoaded{
            get {
                return Instance.isGameDataLoaded;
            }
            set {
                Instance.isGameDataLoaded = value;
            }
        }

        public static bool IsCookBookLoaded{
            get {
                return Instance.isCookBookLoaded;
            }
            set {
                Instance.isCookBookLoaded = value;
            }
        }
        #endregion

        #region "Game Instances"
        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static Collection Instance {
            // Lazy creation with no locking. On every read, if Icons is available and no sprites
            // are registered yet, the icon list is loaded, so sprites appear on the first read
            // after Icons exists. If that list holds only nulls, the table stays empty and the
            // load runs again on each read.
            get {
                if (instance == null) {
                    instance = new Collection ();
                }

                if (Icons.instance != null && instance._sprites.Count == 0) {
                    AddIcons (Icons.instance.List);
                }

                return instance;
            }
        }

        public static Factory Factory {
            get{
                return Instance._factory;
            }
        }

        public static Filter Filter {
            get{
                return Instance._filter;
            }
        }
        #endregion

        #region "Game Data Methods"
        /// <summary>
        /// gets per game-session data.
        /// </summary>
        public static GameData GameData {
            get {
                lock (locker) {
                    return Instance._gameData;
                }
            }
            // Steps run in a fixed order: store the new data, settle the gem cost variant, then
            // either upgrade or register and load wants, then localize, then clear both upgrade
            // flags. The value is written through the instance field, so the singleton must
            // already exist.
            set {
                lock (locker) {

                    instance._gameData = value;

                    // The variant is only settled when CookBook.Tag is empty. TrySetString writes
                    // into the GameData just assigned above, so the choice is persisted with that
                    // data.
                    if(string.IsNullOrEmpty(CookBook.Tag)){
                        string storedGemCost = null;
                        if (!TryGetString (GEM_COST_AB_TEST, out storedGemCost))
                        {
                            // Random.Range with int bounds yields 0 to 999, so values 0 to 499,
                            // 500 of 1000, pick full cost and the rest pick half. For example, a
                            // roll of 731 stores "H" under GEM_COST_AB_TEST, and every later
                            // assignment that finds that key keeps "H".
                            if (UnityEngine.Random.Range (0, 1000) < 500) {
                                Instance.abTest_GemCost = GEM_COST_FULL;
                            } else {
                                Instance.abTest_GemCost = GEM_COST_HALF;
                            }
                            Collection.TrySetString (GEM_COST_AB_TEST, Instance.abTest_GemCost);
                            storedGemCost = Instance.abTest_GemCost;
                        }
                        // Whether the value was read back or freshly rolled, this leaves the field
                        // equal to what settings hold.
                        Instance.abTest_GemCost = storedGemCost;
                    }
                    // The upgrade path skips want registration, CookBook loading and want cleanup;
                    // the other path feeds generated wants and the wants stored in game data into
                    // the cookbook before cleanup.
                    if (DoUpgrade) {

                        IsUpgrading = true;
                        Factory.Upgrade ();
                    } else {
                        Factory.RegisterGeneratedWants ();
                        Factory.LoadWantsToCookbook (instance._gameData);

                        WantManager.CleanUpWants ();
                    }
                    // Localization runs on both paths. The flags are then reset so the next
                    // assignment defaults to the non-upgrade path.
                    Factory.Localize (instance._gameData);
                    DoUpgrade = false;
                    IsUpgrading = false;
                }
            }
        }

        /// <summary>
        /// gets per game-session location information.
        /// </summary>
        public static World World {
            // Reads the instance field rather than Instance, so it never creates the singleton. It
            // returns null when the singleton, its GameData or the World is absent.
            get {

                if (instance == null) {
                    return null;
                }

                if (instance._gameData == null) {
                    return null;
                }

                if (instance._gameData.World == null) {
                    return null;
                }

                return instance._gameData.World;
            }
        }

        /// <summary>
        /// gets per game-session tutorial information.
        /// </summary>
        public static Tutorial Tutorial {
            // Same null chain as World: returns null when the singleton or its GameData is
            // missing, otherwise the Tutorial, which may itself be null.
            get {

                if (instance == null) {
                    return null;
                }

                if (instance._gameData == null) {
                    return null;
                }

                if (instance._gameData.Tutorial == null) {
                    return null;
                }

                return instance._gameData.Tutorial;
            }
        }
        /// <summary>
        /// gets all game wants as recipes.
        /// </summary>
        public static CookBook CookBook {
            get {
                return Instance._cookBook;
            }
            // Completed triggers are cleared because they hold int keys into the replaced
            // cookbook's Wants. Every want's Amount is then snapshotted by string Id.
            // Dictionary.Add throws on a duplicate or null Id, so each want in the new cookbook
            // needs a distinct, non-null Id.
            set {
                if(Instance.CompletedTriggers != null)
                    Instance.CompletedTriggers.Clear();
                Instance._cookBook = value;
                Instance._originalWantsAmounts = new Dictionary<string, Amount>();
                foreach(var wantItem in Instance._cookBook.Wants) {
                    Instance._originalWantsAmounts.Add(wantItem.Value.Id, SaveLoad.DeepClone<Amount>(wantItem.Value.Amount));
                }
            }
        }
        /// <summary>
        /// reading/writing data, uses protobuf library.
        /// </summary>
        public static SaveLoad SaveLoad {
            get{
                return Instance._saveLoad;
            }
        }

        /// <summary>
        /// Instance member, unlike most here; RemoveTriggers fills it and the CookBook setter
        /// clears it.
        /// </summary>
        public Dictionary<string, List<int>> CompletedTriggers
        {
            get
            {
                return _completedTriggers;
            }
            set
            {
                _completedTriggers = value;
            }
        }
        #endregion

        #region "GARDEN"
        /// <summary>
        /// Returns null for an empty id, when no garden dictionary exists, or when the id is
        /// unknown.
        /// </summary>
        public static string LoadGardenData(string gardenId){
            string gardenData = null;

            if(string.IsNullOrEmpty(gardenId)){
                return gardenData;
            }

            if (GameData.Garden == null) {
                return gardenData;
            }

            GameData.Garden.TryGetValue (gardenId, out gardenData);

            return gardenData;
        }

        /// <summary>
        /// Creates the garden dictionary even when the arguments are rejected. An empty id or empty
        /// data is ignored, so an entry cannot be cleared by saving an empty string; otherwise the
        /// entry is inserted or overwritten.
        /// </summary>
        public static void SaveGardenData(string gardenId, string gardenData){
            if (GameData.Garden == null) {
                GameData.Garden = new Dictionary<string, string> ();
            }

            if (string.IsNullOrEmpty (gardenId)) {
                return;
            }

            if (string.IsNullOrEmpty (gardenData)) {
                return;
            }

            if (!GameData.Garden.ContainsKey (gardenId)) {
                GameData.Garden.Add(gardenId, gardenData);
            } else {
                GameData.Garden [gardenId] = gardenData;
            }
        }
        #endregion

        #region "Helpers"

        /// <summary>
        /// Averages over "person" objects that are neither sealed nor non-vanilla, as chosen by
        /// VanillaPeople.
        /// </summary>
        public static class PeopleHelper
        {
            /// <summary>
            /// The filtered GetGroup returns an empty list when the group is missing, so this never
            /// returns null; Distinct drops repeated entries.
            /// </summary>
            public static List<Person> VanillaPeople ()
            {

                var results = new List<Person> ();
                
                var people = Collection.GetGroup<Person> ("person", true).ToList ();
                foreach (var person in people) {
                    if (person.IsSealed ()) {
                        continue;
                    }

                    if (!person.IsVanilla ()) {
                        continue;
                    }

                    results.Add (person);
                }

                return results.Distinct ().ToList ();
            }

            public static float HpAvgMax(){
                return HpAvg (AvgValueType.Max);
            }

            public static float HpAvgCurrent(){
                return HpAvg (AvgValueType.Current);
            }

            public static float SkillAvgCurrent(SkillType type = SkillType.count){
                return SkillAvg (type, AvgValueType.Current);
            }

            public static float SkillAvgMax(SkillType type = SkillType.count){
                return SkillAvg (type, AvgValueType.Max);
            }

            /// <summary>
            /// Sums energy Current or Max over VanillaPeople and divides by their count. For
            /// example, energy of 10, 20 and 30 gives 20; with no people it returns 0 instead of
            /// dividing by zero.
            /// </summary>
            private static float HpAvg(AvgValueType valueType){
                var people = VanillaPeople ();
                var total = 0f;
                var peopleCount = 0f;

                foreach (var person in people) {
                    switch (valueType) {
                    case AvgValueType.Current:
                        total += person.Energy.Current;
                        break;
                    case AvgValueType.Max:
                        total += person.Energy.Max;
                        break;
                    default:
                        break;
                    }
                    peopleCount++;
                }

                return peopleCount > 0 ? total / peopleCount : 0f;
            }

            /// <summary>
            /// People lacking the skill are skipped and left out of the count, so the mean is over
            /// holders only. For Current, tool and hat modifiers of the same skill type are
            /// subtracted, leaving the base value; Max is averaged unadjusted.
            /// </summary>
            private static float SkillAvg(SkillType skillType, AvgValueType valueType) {
                var people = VanillaPeople ();
                var total = 0f;
                var peopleCount = 0f;

                foreach (var person in people) {
                    var skill = person.FindSkill (skillType);

                    if (skill == null)
                        continue;

                    switch (valueType) {
                        case AvgValueType.Current:
                            // Example: Current 12 with a tool modifier of 3 and a hat modifier of
                            // 2 adds 7 to the total. If another holder adds 9, the result is 16 /
                            // 2 = 8.
                            total += skill.Current;
                            if (person.Equipment != null) {
                                if (person.Equipment.Tool != null && person.Equipment.Tool.SkillModifiers != null) {
                                    foreach (var skillModifier in person.Equipment.Tool.SkillModifiers) {
                                        if (skillModifier.Type == skill.Type) {
                                            total -= skillModifier.Current;
                                        }
                                    }
                                }
                                if (person.Equipment.Hat != null && person.Equipment.Hat.SkillModifiers != null) {
                                    foreach (var skillModifier in person.Equipment.Hat.SkillModifiers) {
                                        if (skillModifier.Type == skill.Type) {
                                            total -= skillModifier.Current;
                                        }
                                    }
                                }
                            }
                            break;
                        case AvgValueType.Max:
                            total += skill.Max;
                            break;
                    }

                    peopleCount++;
                }

                return peopleCount > 0 ? total / peopleCount : 0f;

            }

            private enum AvgValueType{
                Current,
                Max
            }
        }

        #region "Energy Upgrade Helpers"
        /// <summary>
        /// GameData modifiers
        /// </summary>
        public static EnergyModifier FindEnergyUpgrades () {

            // Gathers the wants recorded under each full build's Id in CompletedTriggers, then
            // adds the max of every energy modifier in their content to result.Max.
            var result = new EnergyModifier ();

            var builds = Collection.GetGroup<Build> ("build", true);

            var completeds = new List<Want> ();
            foreach (var build in builds) {
                if (build == null) continue;
                // Builds whose Amount is not full contribute nothing, even if their trigger has
                // completed wants.
                if (!build.Amount.IsFull ()) continue;

                List<int> trigger;
                // CompletedTriggers is keyed by trigger string, so only wants whose trigger equals
                // a build's Id are counted.
                if (Collection.Instance.CompletedTriggers.TryGetValue (build.Id, out trigger)) {
                    List<Want> completedWants = trigger.ConvertAll<Want> (GetWant);
                    completeds.AddRange (completedWants);
                }
            }

            // A want recorded under two builds would otherwise be counted twice.
            completeds = completeds.Distinct ().ToList ();

            foreach (var want in completeds) {
                // GetWant(int) yields null for ids no longer in the cookbook; those entries are
                // skipped here.
                if (want == null) continue;
                var modifiers = Gain.FindEnergyModifiers (want.Content);
                if (modifiers != null && modifiers.Count > 0) {
                    foreach (var modifier in modifiers) {
                        result.Max += modifier.Add ().max;
                    }
                }
            }

            return result;
        }
        #endregion

        #region "Skill Upgrade Helpers"
        /// <summary>
        /// Collects completed wants exactly as FindEnergyUpgrades does, then merges their skill
        /// modifiers into one SkillModifier per SkillType.
        /// </summary>
        public static Dictionary<SkillType, SkillModifier> FindSkillUpgrades () {
            var result = new Dictionary<SkillType, SkillModifier>();
            
            var builds = Collection.GetGroup<Build> ("build", true);

            var completeds = new List<Want> ();
            foreach (var build in builds) {
                if (build == null) continue;
                if (!build.Amount.IsFull ()) continue;

                List<int> trigger;
                if (Collection.Instance.CompletedTriggers.TryGetValue (build.Id, out trigger)) {
                    List<Want> completedWants = trigger.ConvertAll<Want> (GetWant);
                    completeds.AddRange (completedWants);
                }
            }

            completeds = completeds.Distinct ().ToList ();

            foreach (var want in completeds) {
                if (want == null) continue;
                var modifiers = Gain.FindSkillModifiers (want.Content);
                if (modifiers != null && modifiers.Count > 0) {
                    foreach (var modifier in modifiers) {
                        SkillModifier upgrade = null;
                        // First sight of a type creates its entry. For example, two wants each
                        // giving Current 1 and Max 2 for the same type end as one entry with
                        // Current 2 and Max 4.
                        if(!result.TryGetValue (modifier.Type, out upgrade)){
                            upgrade = new SkillModifier ();
                            upgrade.Type = modifier.Type;
                            result.Add (modifier.Type, upgrade);
                        }

                        upgrade.Current += modifier.Current;
                        upgrade.Max += modifier.Max;
                    }
                }
            }


            return result;
        }

        #endregion
        #endregion

        #region "Object Methods"
        /// <summary>
        /// Important note. This method uses unbound iterators and needs to be made protected to control the side effect. 
        /// It won't cause anything to crash as long as it is only used to clean up want spawns.
        /// </summary>
        /// <param name="obj">Object.</param>
        public static void CleanupObject (Base obj){
            string objId = null;
            string groupId = null;

            // Linear scan that matches by reference, not by id.
            foreach (var kv in GameData.Objects) {
                if (kv.Value == obj) {
                    objId = kv.Key;
                    break;
                }
            }

            foreach(var kv in GameData.Groups){
                groupId = kv.Key;
                foreach(var o in kv.Value){
                    if(o == obj){
                        break;
                    }
                }
            }

            // Removal happens only when obj was found in Objects. RemoveObject then uses obj.Id
            // and obj.Group, not the key matched above.
            if (!string.IsNullOrEmpty (objId)) {
                RemoveObject (obj);
            }
        }

        /// <summary>
        /// Dictionary.Add throws if the id is already present. Otherwise the object is also
        /// appended to its group, which is created on first use.
        /// </summary>
        public static void AddObject (Base obj) {
            GameData.Objects.Add (obj.Id, obj);
            AddToGroup (obj.Group, obj);
        }

        /// <summary>
        /// Removes the object from both indexes; its group entry disappears once it becomes empty.
        /// </summary>
        public static void RemoveObject (Base obj) {
            GameData.Objects.Remove (obj.Id);
            RemoveFromGroup (obj.Group, obj);
        }

        /// <summary>
        /// Returns null for a null or empty id and for an id not in Objects.
        /// </summary>
        public static Base GetObject (string id){
            if (string.IsNullOrEmpty (id)) {
                return null;
            }

            Base obj = null;
            GameData.Objects.TryGetValue (id, out obj);
            return obj;
        }

        /// <summary>
        /// Also returns null when the object exists but is not a T.
        /// </summary>
        public static T GetObject<T> (string id) where T : Base {
            return GetObject (id) as T;
        }

        public static List<T> GetGroup<T> (string id) where T : Base {
            return GetGroup<T> (id, true);
        }

        /// <summary>
        /// With filter true the result is never null and holds only non-null elements of type T.
        /// With filter false it returns null for a missing group; when T is Base it returns the
        /// stored list itself, which AddToGroup and RemoveFromGroup rely on to change the group in
        /// place, and for other T a new list with null for each element that is not a T.
        /// </summary>
        public static List<T> GetGroup<T> (string id, bool filter) where T : Base {
            var group = GetGroup (id);
            if (filter) {
                return group == null ? new List<T> () : group.OfType<T> ().ToList ();
            }
            if (group == null) {
                return null;
            }
            return group as List<T> ?? group.ConvertAll (x => x as T);
        }

        /// <summary>
        /// Returns null when Groups is null or the id is unknown.
        /// </summary>
        public static List<Base> GetGroup (string id){
            List<Base> group = null;

            if (GameData.Groups != null) {
                GameData.Groups.TryGetValue (id, out group);
            }

            return group;
        }

        /// <summary>
        /// Dictionary.Add throws on an existing id, so callers check for the group first, as
        /// AddToGroup does.
        /// </summary>
        private static List<T> AddGroup<T> (string id) where T : Base  { 
            var group = new List<T>();
            GameData.Groups.Add (id, group as List<Base>);  
            return group;
        }

        private static void RemoveGroup<T> (string id) where T : Base  { 
            GameData.Groups.Remove (id);
        }

        /// <summary>
        /// Looks up without filtering so an existing group list is appended in place. There is no
        /// duplicate check; adding the same object twice stores it twice.
        /// </summary>
        private static void AddToGroup<T> (string groupId, T obj) where T : Base  {
            var group = GetGroup<T>(groupId, false);

            if (group == null) {
                group = AddGroup<T> (groupId);
            }

            group.Add (obj);
        }

        /// <summary>
        /// Removes one occurrence. Once the group is empty its entry is deleted, so later GetGroup
        /// calls return null rather than an empty list.
        /// </summary>
        private static void RemoveFromGroup<T> (string groupId, T obj) where T : Base  {
            var group = GetGroup<T>(groupId, false);
            if (group != null && group.Remove (obj) && group.Count == 0) {
                RemoveGroup<T> (groupId);
            }
        }
        #endregion

        #region "Want Methods"

        /// <summary>
        /// Expects wantId to name a want that existed when CookBook was last assigned and is still
        /// in it. The want gets a fresh clone of the snapshot, so later changes do not alter the
        /// snapshot. Any entry in GameData.WantAmounts is updated field by field, keeping that same
        /// object.
        /// </summary>
        public static void ResetWant (string wantId) {
            var wantOriginalAmount = GetOriginalWantAmount(wantId);
            var want = GetWant (wantId);
            want.Amount = SaveLoad.DeepClone (wantOriginalAmount);

            Amount amount = null;
            if(GameData.WantAmounts.TryGetValue(wantId, out amount)){
                amount.RawCurrent = wantOriginalAmount.RawCurrent;
                amount.Max = wantOriginalAmount.Max;
                amount.Unlimited = wantOriginalAmount.Unlimited;
                amount.Sequence = wantOriginalAmount.Sequence;
            }

            // Indexes the want under its parsed triggers again, so GetWantsFromTrigger can find it
            // after RemoveTriggers took it off.
            AddTriggers (GetWantId (want));
        }

        /// <summary>
        /// Returns null for an id that was not in the cookbook at its last assignment.
        /// </summary>
        public static Amount GetOriginalWantAmount(string id)
        {
            Amount amount = null;
            Instance._originalWantsAmounts.TryGetValue(id, out amount);
            return amount;
        }

        /// <summary>
        /// Starts at the current count and steps to the first free key. For example, keys {0, 1, 3}
        /// give count 3, which is taken, so the want is stored under 4 and then indexed by its
        /// triggers.
        /// </summary>
        public static void AddWant (Want want) {
            var id = CookBook.Wants.Count;
            while (CookBook.Wants.ContainsKey (id)) {
                id++;
            }
            CookBook.Wants.Add (id, want);

            AddTriggers (id);
        }

        /// <summary>
        /// The id is resolved while the want is still stored; unindexing also records it in
        /// CompletedTriggers before the entry is removed.
        /// </summary>
        public static void RemoveWant (Want want) {
            var id = GetWantId (want);
            RemoveTriggers (id);
            CookBook.Wants.Remove (id);
        }

        /// <summary>
        /// Reads the reverse index; returns null when the want has no entry.
        /// </summary>
        public static List<string> GetTriggers (int wantId){
            List<string> triggers = null;

            CookBook.ReverseTriggers.TryGetValue (wantId, out triggers);

            return triggers;
        }
			
        /// <summary>
        /// Linear scan by reference; returns 0 when no entry matches.
        /// </summary>
        public static int GetWantId(Want want){
            int id = 0;
			
            foreach(KeyValuePair<int, Want> kv in CookBook.Wants) {
                if(kv.Value == want){
                    id = kv.Key;
                    break;
                }
            }

            return id;
        }

        /// <summary>
        /// Linear scan over a copied list of values. Wants with a null or empty Id never match, and
        /// the first match in enumeration order wins.
        /// </summary>
        public static Want GetWant (string id) {
            return CookBook.Wants.Values.ToList().Find(x => !string.IsNullOrEmpty(x.Id) && x.Id == id);
        }

        public static Want GetWant (int wantId) {
            Want want = null;
            CookBook.Wants.TryGetValue (wantId, out want);
            return want;
        }

        /// <summary>
        /// Returns an empty list for an empty or unknown trigger; ids no longer present in Wants
        /// are skipped.
        /// </summary>
        public static List<Want> GetWantsFromTrigger (string trigger) {
            var result = new List<Want> ();
            var wantIds = new List<int> ();

            if (string.IsNullOrEmpty (trigger)) {
                return result;
            }

            if (CookBook.Triggers.TryGetValue (trigger, out wantIds)) {
                for (int i = 0, l = wantIds.Count; i < l; i++) {
                    Want want = null;
                    if(CookBook.Wants.TryGetValue(wantIds[i], out want)){
                        result.Add (want);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike GetWantsFromTrigger, ids missing from Wants are added as null entries. Reads the
        /// instance field directly.
        /// </summary>
        public static List<Want> GetWantsFromCompletedTrigger (string trigger) {
            var result = new List<Want> ();
            var wantIds = new List<int>();

            if (instance.CompletedTriggers.TryGetValue(trigger, out wantIds)) {
                foreach (var wantId in wantIds) {
                    var found = GetWant(wantId);
                    result.Add(found);
                }
            }

            return result;
        }

        /// <summary>
        /// Adds wantId to each parsed trigger's list, creating lists as needed and skipping ids
        /// already there. The reverse entry is then replaced with this parse. Example: want 5 with
        /// triggers "a" and "b" adds 5 under both and sets ReverseTriggers[5] to that pair. An
        /// unknown want id gets an empty reverse list.
        /// </summary>
        public static void AddTriggers(int wantId){
            var wantTriggers = GetParsedTriggers (wantId);

            for (int i = 0; i < wantTriggers.Count; i++) {
                List<int> wantIds = null;
                if (!CookBook.Triggers.TryGetValue (wantTriggers [i], out wantIds)) {
                    wantIds = new List<int> ();
                    CookBook.Triggers.Add (wantTriggers [i], wantIds);
     
                }
                if(!wantIds.Contains (wantId)){
                    wantIds.Add (wantId);
                }
            }

            List<string> reverseIndex;
            if (CookBook.ReverseTriggers.TryGetValue (wantId, out reverseIndex)) {
                CookBook.ReverseTriggers [wantId] = wantTriggers;
            } else {
                CookBook.ReverseTriggers.Add (wantId, wantTriggers);
            }
        }

        /// <summary>
        /// For each trigger the want is indexed under, its id moves from the active list into
        /// CompletedTriggers, and triggers left with no wants are deleted. Example: want 5 under
        /// "a" [5, 7] and "b" [5] leaves "a" as [7], deletes "b", and records 5 under both in
        /// CompletedTriggers.
        /// </summary>
        public static void RemoveTriggers(int wantId){
            var triggers = GetTriggers (wantId);

            if (triggers != null && triggers.Count != 0) {
                foreach (var trigger in triggers) {
                    List<int> wantIds = null;
                    if (CookBook.Triggers.TryGetValue (trigger, out wantIds)) {

                        if (wantIds.Contains (wantId)) {
                            wantIds.Remove (wantId); 

                            List<int> completedWants = null;
                            if (!Instance.CompletedTriggers.TryGetValue (trigger, out completedWants)) {
                                completedWants = new List<int>();
                                Instance.CompletedTriggers.Add(trigger, completedWants);
                            }
                            if(!completedWants.Contains(wantId)) {
                                completedWants.Add(wantId);
                            }
                        }

                        if (wantIds.Count == 0) {
                            CookBook.Triggers.Remove (trigger);
                        }
                    }


                    // The loop walks the list fetched before it starts, so deleting the dictionary
                    // entry does not disturb the iteration.
                    CookBook.ReverseTriggers.Remove (wantId);
                }
            }

        }

        /// <summary>
        /// Returns an empty list when the id is not in Wants; otherwise Factory parses the want's
        /// triggers.
        /// </summary>
        private static List<string> GetParsedTriggers(int wantId)
        {
            var parsedTriggers = new List<string>();

            Want want = null;

            CookBook.Wants.TryGetValue(wantId, out want);

            if (want != null)
            {
                parsedTriggers = Factory.GetParsedTriggersFromWant(want);
            }

            return parsedTriggers;
        }

        /// <summary>
        /// Counts only wants still present in Wants, as GetWantsFromTrigger skips missing ids.
        /// </summary>
        public static int WantCount(string id){
            return Collection.GetWantsFromTrigger (id).Count;
        }

        #endregion

        #region "ShopItem Methods"
        /// <summary>
        /// Dictionary.Add throws when an item with the same Id is already stored.
        /// </summary>
        public static void AddShopItem (ShopItem shopItem) {
            CookBook.ShopItems.Add (shopItem.Id, shopItem);
        }

        public static ShopItem GetShopItem (string id) {
            ShopItem result = null;
            CookBook.ShopItems.TryGetValue (id, out result);

            return result;
        }

        public static List<ShopItem> GetShopItems () {
            return CookBook.ShopItems.Values.ToList();
        }

        #endregion

        #region "Story Methods"
        /// <summary>
        /// Returns true only when the story was added; an existing entry under the id is left
        /// unchanged.
        /// </summary>
        public static bool AddStory (string id, Story story) {
            var result = false;
            if (!GameData.Stories.ContainsKey (id)) {
                GameData.Stories.Add (id, story);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Returns true only when an entry existed and was removed.
        /// </summary>
        public static bool RemoveStory (string id) {
            var result = false;
            if (instance._gameData.Stories.ContainsKey (id)) {
                GameData.Stories.Remove (id);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Sorted by ascending Progress; OrderBy is stable, so equal progress keeps dictionary
        /// order. Returns an empty list when Stories is null.
        /// </summary>
        public static List<Story> GetStories () {
            var result = new List<Story> ();
            if (GameData.Stories != null) {
                result = GameData.Stories.Values.ToList ();
                result = result.OrderBy (x => x.Progress).ToList ();
            }

            return result;

        }

        public static int GetStoryCount () {
            var result = 0;
            if (GameData.Stories != null) {
                result = GameData.Stories.Count;
            }

            return result;
        }
        #endregion

        #region "Sprite Methods"
        #region "Language Parse"
        /// <summary>
        /// Returns null for a null id. With a flavor, "{id}_{flavor}" is tried first; for example,
        /// "hut" with flavor "winter" looks up "hut_winter" and, failing that, "hut". Returns null
        /// when neither name is registered.
        /// </summary>
        public static Sprite FindIcon (string id, string flavor) {
            Sprite icon = null;



            if (id == null) {  return icon; }

            if (!string.IsNullOrEmpty (flavor)) {
                var flavoredId = string.Format ("{0}_{1}", id, flavor);
                if (Instance._sprites.TryGetValue (flavoredId, out icon)) {
                    return icon;
                }
            }

            if (!Instance._sprites.TryGetValue (id, out icon)) {
            }

            return icon;
        }

        /// <summary>
        /// For items, picks IconInfo.IconId or IconInfo.GroupIconId.
        /// </summary>
        public enum IconType {
            Id,
            Group
        }

        /// <summary>
        /// A string argument is treated as an object id; if no object matches, the string itself is
        /// used as the sprite id. A non-string argument that is not a Base gives a null icon.
        /// Locations and persons use IconId, items honour the IconType, and other Base types give
        /// null.
        /// </summary>
        public static Sprite GetIcon<T> (T obj, IconType type = IconType.Id) {
            Sprite icon = null;
            Base found = null;
            if (obj is string) {
                found = GetObject (obj as string);
            } else {
                found = obj as Base;
            }

            if (found == null) {
                icon = FindIcon (obj as string, Instance.flavor);
            } else if (found is Location) {
                var location = found as Location;
                icon = FindIcon (location.IconInfo.IconId, Instance.flavor);
            } else if (found is Item) {
                var item = found as Item;
                if(item == null)
                {}
                else if (item.IconInfo == null) {
                    // An item without icon info has no icon, whatever the requested type.
                    return null;
                }
                switch (type) {
                case IconType.Id:
                    icon = FindIcon (item.IconInfo.IconId, Instance.flavor);
                    break;
                case IconType.Group:
                    icon = FindIcon (item.IconInfo.GroupIconId, Instance.flavor);
                    break;
                }
            } else if (found is Person) {
                var person = found as Person;
                if (person.IconInfo != null) {
                    icon = FindIcon (person.IconInfo.IconId, Instance.flavor);
                }
            }
            return icon;
        }
        #endregion

        /// <summary>
        /// Sprites are keyed by their name. Null entries are skipped, and when names repeat the
        /// first sprite registered is kept. Reads the instance field, so the singleton must exist,
        /// as it does when called from Instance.
        /// </summary>
        public static void AddIcons (List<Sprite> list) {
            for (int i = 0, l = list.Count; i < l; i++) {
                if (list [i] == null) {
                    continue;
                }

                if (instance._sprites.ContainsKey (list [i].name)) {
                    continue; 
                }

                instance._sprites.Add (list [i].name, list [i]);
            }
        }
        #endregion

        // Don't need to save these. If they drop their selection on an exit and must restart, cool.

        // GROUPS:
        // Build
        #region "Selected Methods"
        public static void SetSelected<T>(string groupId, T obj) where T : Base {
            // A null object removes the group's selection, and does nothing if none exists; a
            // non-null object replaces or inserts it.
            if (obj == null && GameData.Selected.ContainsKey (groupId)) {
                GameData.Selected.Remove (groupId);
            } else if (obj != null && GameData.Selected.ContainsKey (groupId)) {
                GameData.Selected [groupId] = obj as Base;
            } else if (obj != null) {
                GameData.Selected.Add (groupId, obj as Base);
            }
        }
        #endregion

        #region "Settings Methods"
        /// <summary>
        /// Inserts or overwrites under the lock, so it always writes despite its name.
        /// </summary>
        public static void TrySetString (string key, string value) {
            lock (locker) {
                if (instance._gameData.Settings.Strings.ContainsKey (key)) {
                    instance._gameData.Settings.Strings [key] = value;
                } else {
                    instance._gameData.Settings.Strings.Add (key, value);
                }
            }
        }

        /// <summary>
        /// Returns false and sets value to null when the key is missing.
        /// </summary>
        public static bool TryGetString (string key, out string value) {
            var result = false;
            lock (locker) {
                result = instance._gameData.Settings.Strings.TryGetValue (key, out value);
            }

            return result;
        }

        /// <summary>
        /// Dictionary.Remove on a missing key just returns false, so removing an absent key does
        /// nothing.
        /// </summary>
        public static void TryRemoveString (string key) {
            lock (locker) {
                instance._gameData.Settings.Strings.Remove (key);
            }
        }

        /// <summary>
        /// Same insert-or-overwrite behaviour as TrySetString, for int settings.
        /// </summary>
        public static void TrySetInt (string key, int value) {
            lock (locker) {
                if (instance._gameData.Settings.Ints.ContainsKey (key)) {
                    instance._gameData.Settings.Ints [key] = value;
                } else {
                    instance._gameData.Settings.Ints.Add (key, value);
                }
            }
        }

        /// <summary>
        /// Returns false and sets value to 0 when the key is missing.
        /// </summary>
        public static bool TryGetInt (string key, out int value) {
            var result = false;
            lock (locker) {
                result = instance._gameData.Settings.Ints.TryGetValue (key, out value);
            }
            return result;
        }

        public static void TryRemoveInt (string key) {
            lock (locker) {
                instance._gameData.Settings.Ints.Remove (key);
            }
        }
        #endregion


        #region LiveEvents Related
        /// <summary>
        /// Runs SaveLoad.DeepClone on the live GameData while holding the lock, so a concurrent
        /// GameData assignment cannot swap the data mid-call.
        /// </summary>
        public static GameData GetGameData()
        {
            GameData ret = null;
            lock(locker)
            {
                ret = instance._saveLoad.DeepClone(instance._gameData);
            }

            return ret;
        }

        /// <summary>
        /// Returns a new list of the current events; adding or removing events later does not
        /// change it.
        /// </summary>
        public static List<LiveEvent> GetLiveEvents()
        {
            return GameData.LiveEvents.Values.ToList();
        }

        /// <summary>
        /// Keeps the existing event when the key is already present; the new value is then ignored.
        /// </summary>
        public static void TryAddLiveEvent(string key, LiveEvent value)
        {
            if(!GameData.LiveEvents.ContainsKey(key))
            {
                GameData.LiveEvents.Add(key, value);
            }
        }
        #endregion
    }
}
