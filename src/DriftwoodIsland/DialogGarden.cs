/*
 * Hosts the garden minigame in a dialog that slides in from the right. Show starts an asynchronous
 * load of the GameGarden prefab. The WaitForLoad coroutine then instantiates the game, wires its
 * events to the handlers here, initialises it from the "garden" save slot and tweens the panel on
 * screen. While the dialog is open, game events become card rewards, gem payments, stories,
 * unlocks and analytics. Rewards are gathered in a dictionary and animated to the main HUD on
 * hide. Hide saves before the slide-out, and OnHideEnd destroys the game and unloads assets, so
 * the next showing builds a fresh game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using static DriftwoodIsland.Game;
using PathologicalGames;
using TinkerIsland.Game.Garden;

namespace DriftwoodIsland
{
	public class DialogGarden : DialogView
	{
		public static DialogGarden instance;

		[Header("References")]
		[SerializeField] RectTransform rootView;
		
		private GameGarden game;
		private ResourceRequest request;
		/// <summary>
		/// Cards opened during this showing, keyed by the object GardenHelper.OpenCardFromPlay
		/// returns. The dictionary is cleared in OnShowStart and again after AnimateRewards reads
		/// it. A repeated key makes Dictionary.Add throw.
		/// </summary>
		public Dictionary<object, CardInfo> rewards = new Dictionary<object, CardInfo>();
		bool showBirdCagePopup;
		/// <summary>
		/// True from a reward being granted until its view is destroyed or a level completes. While
		/// it is true, FetchSaveGame advances the game one level before saving.
		/// </summary>
		bool forceNextLevel;
		
		protected override void Awake ()
		{
			base.Awake ();
			instance = this;

			// Anchors (1,0)-(2,1) park the dialog one parent width to the right, and Show tweens
			// them to (0,0)-(1,1). On iPhone X the rect is 7 units shorter and raised 3.5, so with
			// a centred pivot the top edge stays put and only the bottom moves up.
			if (DeviceHelper.IsIphoneX)
			{
				rectTransform.sizeDelta = new Vector2(0, -7);
				rectTransform.anchoredPosition = new Vector2(0, 3.5f);
			}
			else
			{
				rectTransform.sizeDelta = Vector2.zero;
				rectTransform.anchoredPosition = Vector2.zero;
			}
			
			rectTransform.anchorMax = new Vector2(2f, 1f);
			rectTransform.anchorMin = new Vector2(1f, 0f);
		}
		
		/// <summary>
		/// Overridden with no body, so a shade click does nothing here.
		/// </summary>
		protected override void OnShadeClick ()
		{

		}
		
		protected override void OnNavigation (UnityEngine.GameObject view)
		{
			if (view != gameObject) return;
			
			// Back navigation aimed at this dialog is refused while the game's popup holds
			// content. The game must already exist at this point, since it is dereferenced
			// unchecked.
			if (game.popup.HasContent)
			{
				Game.Navigation.Blocked();
				return;
			}
			
			base.OnNavigation (view);
		}
		
		public override void Show ()
		{
			if (state != DialogState.CLOSED) return;

			showBirdCagePopup = false;
			
			// Activate now so that it gets initialized.
			gameObject.SetActive (true);
			request = Resources.LoadAsync<GameObject>("GameGarden");
			
			OnShowStart ();
			StartCoroutine (WaitForLoad());
		}
		
		IEnumerator WaitForLoad ()
		{
			// Yields once before polling, then once per frame until the asset load is done.
			yield return null;
			while (!request.isDone) yield return null;
			
			if (game == null)
			{
				game = UnityEngine.Object.Instantiate((request.asset as GameObject).GetComponent<GameGarden>());
				game.cameraFront = dialogCanvas.dialogCamera;
				game.transform.SetParent(transform);
				(game.transform as RectTransform).anchoredPosition = new Vector2(0, 0);
				game.transform.localRotation = Quaternion.identity;
				game.transform.localScale = Vector3.one;
				(game.transform as RectTransform).anchorMax = new Vector2(1f, 1f);
				(game.transform as RectTransform).anchorMin = new Vector2(0f, 0f);
				(game.transform as RectTransform).sizeDelta = Vector2.zero;
				game.OnClose.AddListener(OnClose);
				game.OnReward.AddListener(OnReward);
				game.OnRewardDestroy.AddListener(OnRewardDestroy);
				game.OnSpendGems.AddListener(OnSpendGems);
				game.OnStory.AddListener(OnStory);
				game.OnCageUnlock.AddListener(OnCageUnlock);
				game.OnAnalytics.AddListener(OnSendEvent);
				game.OnPackEvent.AddListener(OnPackEvent);
				game.OnLevelCompleted.AddListener(OnLevelCompleted);
				game.OnCharactersUnlock.AddListener(OnEssenceUnlock);
				
				string json = Collection.LoadGardenData("garden");
				GardenSaveGame save = GardenSaveGame.FromJson(json);
				// Listeners are attached before Init, so any event Init raises already reaches
				// this dialog. The settings come from the "gardenSettings" global string.
				game.Init (save, false, GardenSettings.ParseJson(GlobalSettings.GetString("gardenSettings", null)));
			}

			// DOKill stops an unfinished slide-out before the 0.5 s slide-in. OnShowEnd fires when
			// the min anchor reaches (0,0).
			rectTransform.DOKill();
			rectTransform.DOAnchorMax(Vector2.one, 0.5f);
			rectTransform.DOAnchorMin(Vector2.zero, 0.5f).OnComplete(OnShowEnd);

			AudioController.PlayMusic("ambient_garden");
		}
		
		protected override void OnShowStart ()
		{
			base.OnShowStart();
			
			rewards.Clear();
		}
		
		protected override void OnShowEnd ()
		{
			base.OnShowEnd ();
			
			// If no game exists after loading, the dialog closes at once.
			if (game != null) game.OnShow();
			else OnClose();
		}

		void OnClose ()
		{
			Hide();
		}
		
		/// <summary>
		/// Opens the card, gets its view parented to this dialog and records it for AnimateRewards.
		/// The view is then handed back through the callback.
		/// </summary>
		void OnReward (GardenRewardType type, GardenRewardRarity rarity, UnityEngine.Events.UnityAction<GameObject> callback)
		{
			CardInfo card = GardenHelper.GetCard(type, rarity);
			
			object data = GardenHelper.OpenCardFromPlay(card);
			GameObject go = GardenHelper.GetCardView(data, card, transform);
			
			forceNextLevel = true;
			
			rewards.Add (data, card);
			
			if (callback != null) callback (go);
		}
		/// <summary>
		/// A dismissed reward view no longer pushes the saved level forward. Views go back to the
		/// "views" pool, and any exception from the lookup or despawn is swallowed.
		/// </summary>
		void OnRewardDestroy (GameObject go)
		{
			forceNextLevel = false;
			
			if (go == null) return;
			
			try
			{
				PoolManager.Pools["views"].Despawn(go.transform);
			}
			catch {}
		}
		/// <summary>
		/// Amounts above RUSH_CONFIRM_THRESHOLD need confirmation. Declining reports false to the
		/// callback, while confirming or staying at or below the threshold pays through
		/// DoSpendGems.
		/// </summary>
		void OnSpendGems (int amount, string reason, string context, UnityAction<bool> callback)
		{
			if (amount > GlobalSettings.GetValue(GlobalSettings.Category.RUSH_CONFIRM_THRESHOLD))
			{
				ConfirmationView.instance.Show((bool spend) => {
					if (spend) DoSpendGems (amount, reason, context, callback);
					else if (callback != null) callback (false);
				}, () => { return amount; });
			}
			else DoSpendGems (amount, reason, context, callback);
		}

		/// <summary>
		/// Pays by applying a negative gem modifier: amount 30 gives Current -30. When the player
		/// can't pay, the missing-resource view opens with a retry of this call, and the callback
		/// is answered only once a retry pays.
		/// </summary>
		void DoSpendGems (int amount, string reason, string context, UnityAction<bool> callback)
		{
			bool spent = false;
			
			ItemModifier gemCost = new ItemModifier ();
			gemCost.Item = Collection.GetObject <Resource>("resource_gem");
			gemCost.Current = -amount;
			
			if (ShopManager.instance.CanPay (gemCost))
			{
				ShopManager.instance.TryToPay (gemCost, reason, context);
				spent = true;
			}
			else
			{
				MissingInfo missingInfo = MissingManager.instance.Buy (gemCost);
				missingInfo.callback = () => { DoSpendGems (amount, reason, context, callback); };
				MissingView.instance.Show (missingInfo);
				return;
			}

			if (callback != null) callback (spent);
		}
		void OnStory (string storyId)
		{
			Forage forage = Collection.GetObject<Forage> ("forage_tinker_garden");
			StoryManager.CreateStory (storyId, forage);
		}
		void OnPackEvent ()
		{
			CardPackView.instance.Show ();
		}
		/// <summary>
		/// The cage is unlocked and focused now, but its info popup waits for OnHideEnd through
		/// showBirdCagePopup.
		/// </summary>
		void OnCageUnlock ()
		{
			Labor birdCage = Collection.GetObject<Labor>("bird_cage");
			birdCage.Unlock();
			LaborView.Refresh();
			LaborView.Select(birdCage);
			LaborView.Focus(birdCage);
			
			showBirdCagePopup = true;
		}
		void OnEssenceUnlock()
		{
			Collection.World.UseEssence = true;
			Game.ShopView.Refresh();
		}
		void OnSendEvent (string ID, Dictionary<string, object> DATA)
		{
			AnalyticsManager.SendEvent(ID, DATA);
		}
		/// <summary>
		/// Saving runs here, while the game still exists, because OnHideEnd destroys it after the
		/// 0.5 s slide-out.
		/// </summary>
		public override void Hide ()
		{
			if (state == DialogState.CLOSED || state == DialogState.CLOSING) return;
			OnHideStart();
			
			float DURATION = 0.5f;
			rectTransform.DOKill();
			rectTransform.DOAnchorMax(new Vector2(2, 1f), DURATION);
			rectTransform.DOAnchorMin(new Vector2(1, 0f), DURATION).OnComplete(OnHideEnd);

			Save();
			Instance.ScheduleAutoSave ();

			AnimateRewards ();
		}
		
		/// <summary>
		/// Returns null with no game loaded. With a pending reward, it first moves the game on one
		/// level and saves locally, so the returned save already holds that level.
		/// </summary>
		public GardenSaveGame FetchSaveGame ()
		{
			if(game != null)
			{
				if(forceNextLevel == true)
				{
					game.NextLevel(1);
					game.SaveLocal();
				}
				return game.GetSaveGame();
			}
			return null;
		}

		/// <summary>
		/// Clearing the flag first keeps this save from being pushed a further level.
		/// </summary>
		public void OnLevelCompleted(bool isLastLevel)
		{
			forceNextLevel = false;
			Save();
			Instance.ScheduleAutoSave ();
		}

		/// <summary>
		/// Teardown order: the game's own Destroy, then deactivation and destruction of its object,
		/// unloading of unused assets and a forced collection. The base handler and the music
		/// switch come last.
		/// </summary>
		protected override void OnHideEnd ()
		{
			if (game != null)
			{
				game.Destroy();
				game.gameObject.SetActive(false);

				Destroy(game.gameObject);
				game = null;
				
				Resources.UnloadUnusedAssets();
			}
			
			System.GC.Collect();
			
			base.OnHideEnd();

			AudioController.PlayMusicPlaylist();

			if (showBirdCagePopup)
			{
				BirdCageInfoView.instance.Show();
			}
		}

		/// <summary>
		/// Sorts this showing's rewards into birds, whose keys are cast with "as" (null for another
		/// type), and a flag for any essence card, then clears the dictionary. Birds are animated
		/// even when the list is empty.
		/// </summary>
		void AnimateRewards ()
		{
			List<Bird> birds = new List<Bird> ();
			bool essence = false;

			foreach(KeyValuePair<object, CardInfo> reward in rewards)
			{
				CardInfo card = reward.Value;

				switch (card.cardType) {
				case CardType.Essence:
					essence = true;
					break;
				case CardType.Bird:
					Bird bird = reward.Key as Bird;
					birds.Add(bird);
					break;
				}
			}

			rewards.Clear();

			Game.PeopleView.AnimateBirds(birds, 1f);
			
			if (essence == true)
			{
				Resource essenceResource = Collection.GetObject<Resource>("resource_essence");
				AnimationSequence.AnimateIcon(essenceResource, GardenButton.instance.rectTransform, PeopleButton.instance.AnimationTarget, 5, 1.5f, 1.5f);
			}
		}
		/// <summary>
		/// Dereferences game unchecked, so it must only run between WaitForLoad and OnHideEnd.
		/// </summary>
		public void UpdateSpecialValues(GardenSaveGame save)
		{
			game.LoadSpecials(save);
		}

		/// <summary>
		/// Only the game's Destroy runs here; its GameObject is parented to this dialog and is
		/// destroyed along with it.
		/// </summary>
		protected override void OnDestroy ()
		{
			if (game != null)
			{
				game.Destroy();
				game = null;
				
				Resources.UnloadUnusedAssets();
			}
			
			base.OnDestroy();
		}

		/// <summary>
		/// Writes the current save, including any forced level advance, to the "garden" slot.
		/// Nothing is written when no game is loaded.
		/// </summary>
		public void Save()
		{
			// save
			GardenSaveGame save = FetchSaveGame ();

			if (save != null)
			{
				Collection.SaveGardenData("garden", save.ToJson ());
			}
		}
	}
}
