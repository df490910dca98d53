// Stand-ins for the garden minigame's small views that the popups spawn or reach: the header with
// the reward's target, the flying reward (genie), a chain's tile icons, and the frame animation of
// an image.
using System.Collections;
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
        public enum ImageAnimatePlayDirection { FORWARD, BACKWARD }
        public enum ImageAnimatePlayLoop { ONCE, LOOP }

        [SerializeField] Image image;
        Sprite[] frames = new Sprite[0];

        public void Init(Sprite[] frames)
        {
            this.frames = frames;
        }

        public void Play(ImageAnimatePlayDirection direction, ImageAnimatePlayLoop loop, UnityAction callback, float delay, float pause, int fps)
        {
            StopAllCoroutines();
            if (frames.Length > 0) StartCoroutine(Animate(direction, loop, callback, delay, pause, fps));
        }

        IEnumerator Animate(ImageAnimatePlayDirection direction, ImageAnimatePlayLoop loop, UnityAction callback, float delay, float pause, int fps)
        {
            yield return new WaitForSeconds(delay);
            do
            {
                for (int i = 0; i < frames.Length; i++)
                {
                    image.sprite = frames[direction == ImageAnimatePlayDirection.FORWARD ? i : frames.Length - 1 - i];
                    yield return new WaitForSeconds(1f / Mathf.Max(fps, 1));
                }
                yield return new WaitForSeconds(pause);
            }
            while (loop == ImageAnimatePlayLoop.LOOP);
            if (callback != null) callback();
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
