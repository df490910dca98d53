/*
 * Pooled row that hosts a reward view passed in as data. It reparents the GameObject and sizes its
 * layout element to the view's rect. Animate sends a flying item from the view to the header
 * target, hides the view and runs the callback one second later. Destroy hands the view back to
 * the garden.
 */
using DG.Tweening;

using System.Collections;
using TinkerIsland.Game.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace TinkerIsland.Game.Garden
{
    public class GardenPopupReward : Poolable
    {
        [SerializeField] LayoutElement layoutElement;

        GameObject go;

        GameGarden garden;

        public GardenPopupReward Init(GameGarden garden, object data)
        {
            this.garden = garden;

            // -1 tells the LayoutElement not to set a preferred size; this stays when data isn't a
            // GameObject.
            layoutElement.preferredWidth = -1;
            layoutElement.preferredHeight = -1;

            go = data as GameObject;

            if (go == null) return this;

            go.SetActive(true);

            go.transform.SetParent(transform, false);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;

            layoutElement.preferredWidth = ((RectTransform)go.transform).rect.width;
            layoutElement.preferredHeight = ((RectTransform)go.transform).rect.height;

            return this;
        }

        public void Animate(UnityAction callback)
        {
            if (go == null)
            {
                // Without a view, the callback runs at once, so the caller still proceeds.
                if (callback != null) callback();
                return;
            }

            StartCoroutine(DoAnimate(callback));
        }

        IEnumerator DoAnimate(UnityAction callback)
        {
            // The flying item starts at the view's rect and targets the header's reward spot; the
            // view itself is hidden right away.
            Pooler.Spawn<GardenGenieItem>("GardenGenieItem", garden.particles.rectTransform).Init(garden, go.transform as RectTransform, garden.header.rewardGenieTarget);
            go.SetActive(false);

            yield return new WaitForSeconds(1f);

            if (callback != null) callback();
        }

        public override void Destroy()
        {
            // The view is returned to the garden before the references are dropped.
            garden.DestroyRewardView(go);
            garden = null;
            go = null;

            base.Destroy();
        }
    }
}
