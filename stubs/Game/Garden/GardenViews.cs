// Stand-ins for the garden minigame's small views that the popups spawn or reach: the header with
// the reward's target, the flying reward (genie), a chain's tile icons, and the frame animation of
// an image (no chain here has frames to play).
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TinkerIsland.Game.Utils;

namespace TinkerIsland.Game.Garden
{
    public class GardenHeader : BaseBehaviour
    {
        public RectTransform rewardGenieTarget;
    }

    public class GardenGenieItem : Poolable
    {
        public void Init(GameGarden garden, RectTransform from, RectTransform target)
        {
            transform.position = from.position;
            transform.DOMove(target.position, 0.8f).SetEase(Ease.InBack).OnComplete(Destroy);
        }
    }

    public class GardenPopupTileIcons : Poolable
    {
        [SerializeField] ImageAnimate icons;

        public GardenPopupTileIcons Init(GameGarden garden, GardenChain chain)
        {
            icons.Init(chain.sourceTransition.animation);
            return this;
        }
    }

    public class ImageAnimate : MonoBehaviour
    {
        public enum ImageAnimatePlayDirection { FORWARD }
        public enum ImageAnimatePlayLoop { LOOP }

        [SerializeField] Image image;
        Sprite[] frames = new Sprite[0];

        public void Init(Sprite[] frames)
        {
            this.frames = frames;
        }

        public void Play(ImageAnimatePlayDirection direction, ImageAnimatePlayLoop loop, UnityAction callback, float delay, float pause, int fps)
        {
            StopAllCoroutines();
        }

        public void Stop(bool reset)
        {
            StopAllCoroutines();
            if (reset && frames.Length > 0) image.sprite = frames[0];
        }

        public void Destroy()
        {
            StopAllCoroutines();
            frames = new Sprite[0];
        }
    }
}
