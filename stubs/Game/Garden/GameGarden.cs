// Stand-in for the garden minigame (a board game of its own that the dialogs load as the prefab
// "GameGarden" or "GameGardenWinter"): no board is played here. It keeps the level reached and the
// special items, opens each level with its start popup, and hands the events the dialogs listen to;
// a finished level is reported through OnLevelCompleted (isLastLevel) as the board would.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TinkerIsland.Game.Utils;

namespace TinkerIsland.Game.Garden
{
    public class GameGarden : BaseBehaviour
    {
        public Camera cameraFront;
        public GardenPopup popup;
        public GardenHeader header;
        public BaseBehaviour particles;

        public UnityEvent OnClose = new UnityEvent();
        public UnityEvent<bool> OnLevelCompleted = new UnityEvent<bool>();
        public UnityEvent<GardenRewardType, GardenRewardRarity, UnityAction<GameObject>> OnReward = new UnityEvent<GardenRewardType, GardenRewardRarity, UnityAction<GameObject>>();
        public UnityEvent<GameObject> OnRewardDestroy = new UnityEvent<GameObject>();
        public UnityEvent<int, string, string, UnityAction<bool>> OnSpendGems = new UnityEvent<int, string, string, UnityAction<bool>>();
        public UnityEvent<string> OnStory = new UnityEvent<string>();
        public UnityEvent<string, Dictionary<string, object>> OnAnalytics = new UnityEvent<string, Dictionary<string, object>>();
        public UnityEvent OnPackEvent = new UnityEvent();
        public UnityEvent OnCageUnlock = new UnityEvent();
        public UnityEvent OnCharactersUnlock = new UnityEvent();

        public GardenModel model;
        public GardenChain[] chains = new GardenChain[0];

        string groupId;
        GardenSettings settings;

        public void Init(GardenSaveGame save, bool tutorial, GardenSettings settings)
        {
            Init(save, null, tutorial, settings);
        }

        public void Init(GardenSaveGame save, string groupId, bool tutorial, GardenSettings settings)
        {
            this.groupId = groupId;
            this.settings = settings ?? new GardenSettings();
            model = new GardenModel();
            model.level = new GardenLevel();
            model.level.level = save != null ? Mathf.Max(save.levelId, 1) : 1;
            model.level.reward = new GardenReward();
            LoadSpecials(save);
            // the popup's prefab carries a CanvasGroup beside it
            if (popup.GetComponent<CanvasGroup>() == null) popup.gameObject.AddComponent<CanvasGroup>();
            popup.Init(this);
        }

        public void LoadSpecials(GardenSaveGame save)
        {
            if (save == null) return;
            model.specialFiveMoves = save.specialFiveMoves;
            model.specialBombCount = save.specialBombCount;
        }

        /// <summary> Opens the level with its start popup. </summary>
        public void OnShow()
        {
            GardenPop pop = new GardenPop();
            pop.content.Add(new GardenPopContent() { type = "levelstart" });
            popup.AddContent(pop, null, null);
            popup.Show();
        }

        public GardenSaveGame GetSaveGame()
        {
            if (model == null) return null;
            return new GardenSaveGame() { groupId = groupId, levelId = model.level.level, specialFiveMoves = model.specialFiveMoves, specialBombCount = model.specialBombCount };
        }

        public void NextLevel(int count)
        {
            model.level.level = Mathf.Min(model.level.level + count, settings.levels);
        }

        /// <summary> What the board does when a level's goals are met: hands out the level's reward, moves on to the next level, and reports whether it was the last. </summary>
        public void CompleteLevel()
        {
            OnReward.Invoke(model.level.reward.type, model.level.reward.rarity, null);
            bool last = model.level.level >= settings.levels;
            if (!last) NextLevel(1);
            OnLevelCompleted.Invoke(last);
        }

        /// <summary> The board keeps nothing of its own: its save is GetSaveGame's. </summary>
        public void SaveLocal()
        {
        }

        public GardenChain GetChain(GardenAdditionType type)
        {
            foreach (GardenChain chain in chains) if (chain.addition.type == type) return chain;
            return null;
        }

        public GardenRewardConfig GetRewardConfig(GardenReward reward)
        {
            return new GardenRewardConfig() { LevelText = reward.type.ToString(), LevelTextSub = reward.rarity.ToString() };
        }

        public GardenProduceConfig GetProduce(string produce)
        {
            return new GardenProduceConfig() { LevelText = produce };
        }

        public void TriggerStory(string trigger)
        {
            OnStory.Invoke(trigger);
        }

        /// <summary> Buys a bug bomb for the level with gems, through the game. </summary>
        public void SpecialBuyShovelEnd()
        {
            if (model.specialBombCount > 0) { model.specialBombCount--; return; }
            OnSpendGems.Invoke(GlobalSettings.GetValue(GlobalSettings.Category.GARDEN_BOMB_COST), "garden", "bomb", null);
        }

        /// <summary> Buys five more moves for the level with gems, through the game. </summary>
        public void SpecialBuyMovesEnd()
        {
            if (model.specialFiveMoves > 0) { model.specialFiveMoves--; return; }
            OnSpendGems.Invoke(GlobalSettings.GetValue(GlobalSettings.Category.GARDEN_MOVES_COST), "garden", "moves", null);
        }

        public void DestroyRewardView(GameObject view)
        {
            OnRewardDestroy.Invoke(view);
        }

        public void Destroy()
        {
            if (popup != null) popup.Destroy();
            model = null;
        }
    }
}
