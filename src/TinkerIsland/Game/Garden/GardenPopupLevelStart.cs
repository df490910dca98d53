/*
 * Pooled block under a flag caption that lists the level's goals or its reward. It fills its
 * holder with pooled item rows, then tweens the layout padding so the rows slide in from the right
 * with a sound. Init must run before AddGoals or AddReward, because both read the garden model. It
 * owns the rows it spawns and returns them on refill or Destroy.
 */
using System.Collections.Generic;
using DG.Tweening;
using TinkerIsland.Game.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace TinkerIsland.Game.Garden
{
    public class GardenPopupLevelStart : Poolable
    {
        [SerializeField] RectTransform holder;
        [SerializeField] GameObject flag;
        [SerializeField] TMPro.TextMeshProUGUI flagText;
        [SerializeField] LayoutGroup layoutGroup;

        /// <summary>
        /// Pooled rows and spacers in the holder; this block owns them.
        /// </summary>
        List<Poolable> items = new List<Poolable>();
        /// <summary>
        /// Running slide-in tween. It is cleared on completion, so Destroy kills only a tween that
        /// hasn't finished.
        /// </summary>
        Tweener showTween;
        GameGarden garden;

        public GardenPopupLevelStart Init(GameGarden garden)
        {
            this.garden = garden;

            return this;
        }

        public GardenPopupLevelStart AddReward()
        {
            flagText.text = Localization.Get(544);

            // A refill first returns the previous rows, so calling it again doesn't stack them.
            foreach (Poolable item in items) item.Destroy();
            items.Clear();

            GardenReward reward = garden.model.level.reward;
            GardenRewardConfig rewardConfig = garden.GetRewardConfig(reward);
            // With no config for the reward, the block keeps only its caption and animation.
            if (rewardConfig != null)
            {
                GardenPopupLevelStartItem prefabInstance = Pooler.Spawn<GardenPopupLevelStartItem>("GardenPopupLevelStartItem", holder);
                prefabInstance.Init(garden, rewardConfig.icon, rewardConfig.LevelText, rewardConfig.LevelTextSub, true);
                items.Add(prefabInstance);
            }

            // The padding starts at left 300, right -300 and eases to 0 over 0.6 s. The 0.7 s
            // delay, against 0.5 s for goals, makes the reward block arrive after the goals block.
            layoutGroup.padding = new RectOffset(300, -300, 0, 5);
            showTween = DOTween.To(() => layoutGroup.padding, padding => layoutGroup.padding = padding, new RectOffset(0, 0, 0, 5), 0.6f)
                .SetEase(Ease.OutBack)
                .SetDelay(0.7f)
                .OnComplete(() => { showTween = null; })
            ;
            
            // The sound plays when the delay ends and the movement begins.
            showTween.OnStart(() => 
            {
                AudioController.Play("logbook_bubble_show");
            });

            return this;
        }

        public GardenPopupLevelStart AddGoals()
        {
            flagText.text = Localization.Get(543);

            foreach (Poolable item in items) item.Destroy();
            items.Clear();

            foreach (GardenLevelGoal goal in garden.model.level.goals)
            {
                // A spacer goes only between goals: 3 goals give 3 rows and 2 spacers.
                if (items.Count > 0) items.Add(Pooler.Spawn<Poolable>("GardenPopupLevelStartSpacer", holder));

                GardenPopupLevelStartItem prefabInstance = Pooler.Spawn<GardenPopupLevelStartItem>("GardenPopupLevelStartItem", holder);

                GardenProduceConfig produceConfig = garden.GetProduce(goal.produce);
                // The target count is shown as the main text, not localized, so the item uses the
                // "en" font.
                prefabInstance.Init(garden, produceConfig.icon, goal.target.ToString(), produceConfig.LevelText);
                items.Add(prefabInstance);
            }

            layoutGroup.padding = new RectOffset(300, -300, 0, 5);
            showTween = DOTween.To(() => layoutGroup.padding, padding => layoutGroup.padding = padding, new RectOffset(0, 0, 0, 5), 0.6f)
                .SetEase(Ease.OutBack)
                .SetDelay(0.5f)
                .OnComplete(() => { showTween = null; })
            ;

            showTween.OnStart(() => 
            {
                AudioController.Play("logbook_bubble_show");
            });

            return this;
        }

        public override void Destroy()
        {
            if (showTween != null)
            {
                showTween.Kill();
                showTween = null;
            }

            foreach (Poolable item in items) item.Destroy();
            items.Clear();

            garden = null;

            base.Destroy();
        }
    }
}
