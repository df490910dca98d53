/*
 * Pooled icon that plays a chain's whole growth as one looping animation. Init joins the source
 * transition's frames with each state's first transition, follows them until GetState returns
 * null, and starts playback. Once set up, the animation replays on each enable and stops on
 * disable.
 */
using System.Collections.Generic;
using TinkerIsland.Game.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace TinkerIsland.Game.Garden
{
    public class GardenPopupTileIcon : Poolable
    {
        [SerializeField] ImageAnimate iconAnimate;

        bool inited;

        public GardenPopupTileIcon Init(GardenChain chain)
        {
            List<Sprite> chainAnimationSprites = new List<Sprite>();
            chainAnimationSprites.AddRange(chain.sourceTransition.animation);

            GardenState state = chain.GetState(chain.sourceTransition.state);
            // Only the first transition of each state is followed. The walk ends only when a
            // target state is not found, so the chain must end at one.
            while (state != null)
            {
                chainAnimationSprites.AddRange(state.transitions[0].animation);
                state = chain.GetState(state.transitions[0].state);
            }

            iconAnimate.Init(chainAnimationSprites.ToArray());

            // Marks the animation as built, so OnEnable only replays an icon that has frames.
            inited = true;

            Play();

            return this;
        }

        protected override void OnEnable()
        {
            if (inited) Play();

            base.OnEnable();
        }

        protected override void OnDisable()
        {
            iconAnimate.Stop(true);

            base.OnDisable();
        }

        public void Play()
        {
            iconAnimate.Play(ImageAnimate.ImageAnimatePlayDirection.FORWARD, ImageAnimate.ImageAnimatePlayLoop.LOOP, null, 1f, 2f, 30);
        }

        public override void Destroy()
        {
            // Cleared, so a pooled instance doesn't replay old frames before its next Init.
            inited = false;

            iconAnimate.Destroy();

            base.Destroy();
        }
    }
}
