/*
 * Shows an Amount as a bar and a text, with a second hint bar that previews a coming gain. Setting
 * Amount hands its values to the StatAnimator on the same object. While the view is enabled, the
 * animator's onUpdate calls UpdateProgress on each step, which sets the bar width from the
 * animator's progress and rewrites the text with a matching font. SetFutureAmount slides the hint
 * bar toward the previewed total, and Update makes the hint bar pulse red while flickering is on.
 */
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DriftwoodIsland
{
	[RequireComponent(typeof(StatAnimator))]
	public class AmountStatView : StatView
	{
		[SerializeField]
		private Image hintBarImage = null;

		protected StatAnimator statAnimator = null;
		protected Amount amount = null;

		private float futureAmount = 0f;
		private float currentHintAmount = 0f;

		public bool useDoneWhenFull { get; set; }
		public bool useEmptyWhenEmpty { get; set; }

		private string amountTextStr = string.Empty;

		private Sprite difSprite = null;
		public Sprite DifSprite
		{
			set
			{
				difSprite = value;
				if (hintBarImage != null)
				{
					hintBarImage.sprite = difSprite;
					hintBarImage.color = Color.black;
				}
			}
		}

		protected bool flickering = false;
		public void SetFlickering(bool flicker)
		{
			flickering = flicker;
		}

		public override void Clear()
		{
		}
		
		public Amount Amount
		{
			get { return amount; }
			set
			{
				amount = value;
				Refresh();
			}
		}
		
		public void SetFutureAmount(float value)
		{
			if (!gameObject.activeInHierarchy)
			{
				return;
			}

			if (amount == null)
			{
				return;
			}
			
			// Stops a pull that is still running, so two pulls do not fight over the hint bar; the
			// new pull starts from wherever currentHintAmount stopped.
			StopAllCoroutines();

			// Caps the preview at the room left: with Current 30, Max 100 and value 90,
			// futureAmount is 70 and progress is (30 + 70) / 100 = 1.
			futureAmount = Mathf.Min(value, amount.Max - amount.Current);
			float progress = (amount.Current + futureAmount) / amount.Max;

			// A zero Max with nothing to show gives 0 / 0, and the hint bar then goes empty.
			if (float.IsNaN(progress))
			{
				progress = 0f;
			}

			StartCoroutine(StartPull(hintBarImage, currentHintAmount, progress));
		}

		public override void Refresh()
		{
			base.Refresh();

			if (amount == null)
			{
				return;
			}

			// Refresh can run from the Amount setter before OnEnable has fetched the animator, so
			// the animator is looked up here when it is missing.
			statAnimator = statAnimator ?? GetComponent<StatAnimator>();
			if (!amount.Unlimited)
			{
				statAnimator.Change = amount.ToParticle();
				UpdateProgress();
			}
			else
			{
				// An unlimited amount shows as a full bar.
				statAnimator.Change = new Change() { min = 0f, current = 1f, max = 1f };
				UpdateProgress();
			}
		}

		protected override void Awake()
		{
			base.Awake();
			
			if(fontReplace != null)
			{
				fontReplace.callback = FontSwap;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			statAnimator = GetComponent<StatAnimator>();
			statAnimator.onUpdate += UpdateProgress;

			FontSwap();
			Refresh();
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			// This pairs with the subscription in OnEnable; without it, each re-enable would add
			// one more handler.
			if (statAnimator != null)
			{
				statAnimator.onUpdate -= UpdateProgress;
			}
		}

		void UpdateProgress()
		{
			if (amount == null)
			{
				return;
			}

			// Only the right anchor moves, so the bar fills from its left edge in proportion to
			// progress.
			fullImage.rectTransform.anchorMax = new Vector2(statAnimator.progress, fullImage.rectTransform.anchorMax.y);
			
			//normal amounts
			string amountTextRes = null;
			// A localized label, uppercased, replaces the numbers when the amount is full or
			// empty, but only if the matching flag is set and the amount is limited.
			if (statAnimator.progress == 1f && useDoneWhenFull && !amount.Unlimited)
			{
				amountTextRes = Localization.Get(680).ToUpper();
			}
			else if (statAnimator.progress == 0f && useEmptyWhenEmpty && !amount.Unlimited)
			{
				amountTextRes = Localization.Get(681).ToUpper();
			}
			else if (amount.Unlimited)
			{
				amountTextRes = "∞";
			}
			else
			{
				amountTextRes = DisplayUtil.ToString(statAnimator.Current, statAnimator.Max, showCurrent, showMax, showSign);
			}

			// The animator calls this on every step, so the text and font are touched only when
			// the string actually changes.
			if (amountTextStr != amountTextRes)
			{
				amountTextStr = amountTextRes;
			}
			else
			{
				return;
			}
			
			FontSwap();

			if (statText != null)
			{
				statText.text = amountTextStr;
			}
		}

		void FontSwap()
		{
			if (amount == null)
			{
				return;
			}

			// The branches follow the same order as in UpdateProgress, so the font matches the
			// text chosen there.
			if (statAnimator.progress == 1f && useDoneWhenFull && !amount.Unlimited) //normal amounts, done
			{
				if(fontReplace != null)
				{
					fontReplace.Replace(Localization.currentCode);
				}
			}
			else if (statAnimator.progress == 0f && useEmptyWhenEmpty && !amount.Unlimited) //normal amounts, empty
			{
				if(fontReplace != null)
				{
					fontReplace.Replace(Localization.currentCode);
				}
			}
			else if (amount.Unlimited) //infinity, use english to display infinity sign
			{
				if(fontReplace != null)
				{
					fontReplace.Replace("en");
				}
			}
			else
			{
				if(fontReplace != null)
				{
					fontReplace.Replace("en"); //normal amounts, but use english for proper numbers
				}
			}
		}
		
		public void Update()
		{
			if (hintBarImage == null)
			{
				return;
			}

			// Resets the color once when flickering ends, rather than on every frame.
			if (!flickering && hintBarImage.color != Color.black)
			{
				hintBarImage.color = Color.black;
			}

			if (flickering)
			{
				// The red channel runs from 0 to 1 and back every 2 / 7.5 seconds, about 0.27
				// seconds.
				hintBarImage.color = new Color(Mathf.PingPong(Time.time * 7.5f, 1f), 0f, 0f, 1f);
			}
		}

        public IEnumerator StartPull(Image pullBar, float from, float to)
        {
            float fullSnapTime = 0.33f;
            currentHintAmount = from;
            float timerToSnap = fullSnapTime;
            while (timerToSnap > 0f)
            {
                timerToSnap -= Time.deltaTime;
                // Here t is 1 - timerToSnap / 0.33. The last frame pushes timerToSnap below zero,
                // and Mathf.Lerp clamps t to 1, so a pull that runs out ends exactly at to. With
                // steps of 0.1 s, t runs 0.30, 0.61, 0.91, then 1.
                currentHintAmount = Mathf.Lerp(from, to, 1f - timerToSnap / fullSnapTime);
                SetBarProgress(pullBar, currentHintAmount);
                yield return null;
            }
        }
    }
}
