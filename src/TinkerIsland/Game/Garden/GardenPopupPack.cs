/*
 * Pooled pack visual that cycles random sprites while enabled and no reward has been set. Every
 * third frame, each image gets a random bird sprite and each corner a random rarity sprite, always
 * different from the one shown before. SetReward stops the cycling for good until Destroy resets
 * it.
 */
using System.Collections;
using TinkerIsland.Game.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace TinkerIsland.Game.Garden
{
    public class GardenPopupPack : Poolable
    {
        [SerializeField] Image[] images;
        [SerializeField] Image[] corners;

        [SerializeField] Sprite spriteEpic;
        [SerializeField] Sprite spriteRare;
        [SerializeField] Sprite spriteCommon;

        [SerializeField] Sprite spriteWoodpecker;
        [SerializeField] Sprite spriteRooster;
        [SerializeField] Sprite spriteKiwi;
        [SerializeField] Sprite spritePigeon;

        [SerializeField] Sprite spriteEssence;

        bool hasReward;

        /// <summary>
        /// Built in Init; the coroutine first reads them after three yielded frames.
        /// </summary>
        Sprite[] sprites;
        Sprite[] spritesCorner;

        public GardenPopupPack Init(GameGarden garden)
        {
            hasReward = false;

            sprites = new Sprite[]
            {
                spriteWoodpecker, spriteRooster, spriteKiwi, spritePigeon
            };

            // Weighted table with one epic, three rare and six common entries, so draws lean 1:3:6
            // before the no-repeat redraw.
            spritesCorner = new Sprite[]
            {
                spriteEpic, spriteRare, spriteRare, spriteRare, spriteCommon, spriteCommon, spriteCommon, spriteCommon, spriteCommon, spriteCommon
            };

            return this;
        }

        public void SetReward()
        {
            hasReward = true;

            StopAllCoroutines();
        }

        IEnumerator Animate()
        {
            while (true)
            {
                yield return null;
                yield return null;
                yield return null;

                foreach (Image image in images)
                {
                    Sprite sprite;

                    // The redraw makes each tick change every image. It needs at least two
                    // different sprites in the array to end.
                    do
                    {
                        sprite = sprites[Random.Range(0, sprites.Length)];
                    }
                    while (sprite == image.overrideSprite);

                    image.overrideSprite = sprite;
                    image.SetNativeSize();
                }

                foreach (Image image in corners)
                {
                    Sprite sprite;

                    do
                    {
                        sprite = spritesCorner[Random.Range(0, spritesCorner.Length)];
                    }
                    while (sprite == image.overrideSprite);

                    image.overrideSprite = sprite;
                }
            }
        }

        protected override void OnEnable()
        {
            // Starts cycling on each enable unless the reward is already shown.
            if (!hasReward) StartCoroutine(Animate());

            base.OnEnable();
        }

        protected override void OnDisable()
        {
            StopAllCoroutines();

            base.OnDisable();
        }

        /// <summary>
        /// Clears the reward flag, so a pooled instance cycles again when reused.
        /// </summary>
        public override void Destroy()
        {
            hasReward = false;

            StopAllCoroutines();

            base.Destroy();
        }
    }
}
