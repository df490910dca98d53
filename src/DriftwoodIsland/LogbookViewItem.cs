/*
 * An entry's lifecycle: SetData stores its view and data, and Show runs the show animation, which
 * here completes at once. Destroy kills any show tween, clears both references, and returns the
 * entry to the views pool, or destroys it when it isn't pooled.
 */
using UnityEngine;
using DG.Tweening;
using PathologicalGames;

namespace DriftwoodIsland
{
	/// <summary> An entry of the logbook: set its data, show it with its animation, destroy it back into the pool. </summary>
	public class LogbookViewItem : MonoBehaviour
	{
		protected LogbookView view;
		protected LogbookData data;
		protected Tween showTween;

		public LogbookViewItem() {}

		protected virtual void Awake() {}

		public virtual void SetData(LogbookView VIEW, LogbookData DATA)
		{
			view = VIEW;
			data = DATA;
		}

		public void Show(float DELAY)
		{
			ShowAnimate(DELAY);
		}

		protected virtual void ShowAnimate(float DELAY)
		{
			ShowAnimate();
		}

		protected virtual void ShowAnimate()
		{
			OnShow();
		}

		protected void OnShow()
		{
			showTween = null;
		}

		public virtual bool HasChoices { get { return false; } }

		public virtual void Destroy()
		{
			if (showTween != null)
			{
				showTween.Kill();
				showTween = null;
			}
			data = null;
			view = null;

			SpawnPool pool = null;
			// Falls back to destroying the object when there is no views pool or the entry wasn't
			// spawned from it.
			PoolManager.Pools.TryGetValue("views", out pool);
			if (pool != null && pool.IsSpawned(transform))
			{
				pool.Despawn(transform);
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}
}
