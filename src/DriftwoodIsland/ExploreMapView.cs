using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DriftwoodIsland.Data;
using DG.Tweening;
using PathologicalGames;
using DriftwoodIsland.Logic;

namespace DriftwoodIsland
{
	public class ExploreMapView : VerticalDialView<Explore, ExploreView> {
		int handleOffset = 7;
		const int extraHeight = 100;
		const int handleHeight = 60;

        [SerializeField]
        private Camera   guiCamera;
		[Header("View Handle")]
        [SerializeField]
        protected ExploreHandleView handleView;
        [SerializeField]
        protected RectTransform handleContainer;
        [Tooltip("RawImage that displays map location thumbnail")]
        [SerializeField]
        protected RawImage locationThumbImage;
        [SerializeField]
        protected RawImage terrain;
		[SerializeField]
		private Texture terrainMapDuringEvent;
        [SerializeField]
        protected Camera mapCamera;
        [SerializeField]
        private RectTransform viewport;
        [SerializeField]
        private RectTransform content;
		[SerializeField]
		private RectMask2D rectMask;
        [SerializeField]
        private float maxZoom = 0.5f;
        protected Map map;

		[Header("Map shader")]
        [SerializeField]
        private Texture2D fogStamp;
        [SerializeField]
        private Texture2D fogNoise;
        private Vector2 fogSize = Vector2.zero;
        [SerializeField]
        private Shader fogOfWarStampShader;
        [SerializeField]
        private Shader fogOfWarShader;
        [SerializeField]
        private bool useFogOfWar = true;
        [SerializeField]
        private bool useDistortion = true;
        [SerializeField]
        private bool useBlobDistort = true;
        [Range(0, 1)]
        [SerializeField]
        private float fogOfWarOpacity = 0.92f;
		RenderTexture fogRT;
        Material fogStampMaterial;
        List<Vector3> slotPositions = new List<Vector3>();
        List<FriendConnection> friendList;
		[Header("Halloween Island")]
        [SerializeField]
        private ImageAnimation halloweenMonster;
		bool halloweenFOW;
		[Header("Winter Island")]
		[SerializeField]
		private ImageAnimation winterDragonAnimation;
		[SerializeField]
		private ImageAnimation winterVillageAnimation;
		[SerializeField]
		private WinterTimer winterTimer;
        bool winterFOW;
		[Header("Christmas Island")]
		[SerializeField]
		private ImageAnimation chrismasLightsAnimation;
        bool christmasFOW;

		[Header("Valentines Island")]
        bool valentinesFOW;

		[Header("Pirate Island")]
		[SerializeField]
		private PirateTimer pirateTimer;

		[Header("Damsel Island")]
		[SerializeField]
		public DamselTimer damselTimer;

		[Header("Xmas")]
		bool xmasFOW;

		Coroutine NewLocationCoroutine;

		public RawImage Terrain {
			get { return terrain; }
		}

		Bounds cameraBounds;

		Vector2 lastPos = Vector2.zero;
		Vector2 screen0Prev = Vector2.zero;

		Vector2 initialPosition = Vector2.zero;
		Vector2 initialPress = Vector2.zero;

		Vector2 initialScale = Vector2.one;
		float initialDistance = 1;

        bool _panning = false;
		bool _easing = false;

		List<Vector3> cameraPos = new List<Vector3>();
		Vector3 _easeSpeed = Vector3.zero;

		int lastTouchCount = 0;

		bool updateRT = false;

		int oldX;
		int oldY;

		public override void Init()
		{
			base.Init();

			Input.multiTouchEnabled = true;

			dialTransform = viewport;
            if(DeviceHelper.IsIphoneX)
            {
                handleEndDistance = -22;
                handleOffset = 14;
            }
            else
            {
                handleEndDistance = 0;
            }

			handleStartDistance = 100;
			handleHiddenDistance = 7;
			dialEndDistance = 0;
			dialStartDistance = rectTransform.rect.height;

			durationDialShow = 0.75f;
			durationDialHide = 0.75f;
			durationHandleHide = 0.75f;
			durationHandleShow = 0.75f;

			delayDialHide = 0;
			delayDialShow = 0;
			delayHandleHide = 0;
			delayHandleShow = 0;

			terrain.material = new Material(fogOfWarShader);
			locationThumbImage.texture = terrain.mainTexture;

			rectMask.enabled = false;

			if (useFogOfWar)
			{
                fogStampMaterial = new Material(fogOfWarStampShader);
				fogStamp.filterMode = FilterMode.Point;

				fogRT = RenderTexture.GetTemporary(1024, 1024, 0, RenderTextureFormat.ARGB32);
				fogRT.filterMode = FilterMode.Point;
				terrain.material.SetTexture("_FogTex",   fogRT);
				terrain.material.SetTexture("_FogNoise", fogNoise);
				terrain.material.SetFloat("_FogOpacity", Mathf.Clamp01(fogOfWarOpacity));
				terrain.material.EnableKeyword("FOG_OF_WAR");
			}
			else
			{
				terrain.material.DisableKeyword("FOG_OF_WAR");

			}
			if (useDistortion)
			{
				terrain.material.EnableKeyword("DISTORTION");
			}
			else
			{
				terrain.material.DisableKeyword("DISTORTION");
			}
		}

        public void OnMonsterClick() {
            ToastView.AddToastMessage(Localization.Get(582).ToUpper(), 2.5f);
        }
		
        public void OnDragonClick(){
            ToastView.AddToastMessage(Localization.Get(10494).ToUpper(), 2.5f);
		}

        public void OnVillageClick() {
            ToastView.AddToastMessage(Localization.Get(10495).ToUpper(), 2.5f);
		}

		public void OnChrismasTreeClick() {
            ToastView.AddToastMessage(Localization.Get(646).ToUpper(), 2.5f);
		}

		public void SetLiveEvent(LiveEventTrigger trigger) {
			HalloweenLiveEvent hle = trigger as HalloweenLiveEvent;
			if (hle != null) {
				halloweenMonster.gameObject.SetActive(hle.IsComplete());
                halloweenFOW = hle.HasFogOfWar();
			}

			WinterLiveEvent wle = trigger as WinterLiveEvent;
			if (wle != null) {
                winterTimer.SetData(wle);
				winterDragonAnimation.gameObject.SetActive(wle.IsActive() && wle.HaveDragon());
                winterVillageAnimation.gameObject.SetActive(wle.IsActive() && wle.HaveYeti());
                winterFOW = wle.HasFogOfWar();
			}

			ChristmasLiveEvent cle = trigger as ChristmasLiveEvent;
			if (cle != null) {
                christmasFOW = cle.HasFogOfWar();
			}

			ValentinesLiveEvent veLE = trigger as ValentinesLiveEvent;
			if (veLE != null) {
                valentinesFOW = veLE.HasFogOfWar();
			}

			XmasLiveEvent xle = trigger as XmasLiveEvent;
			if (xle != null) {
                xmasFOW = xle.HasFogOfWar();
			}

            UpdateFogOfWar();
		}

		protected override void Awake() {
			viewHandle = handleView;
			dialView = this;
			base.Awake();

			dialTransform = viewport;
			(canvas.transform as RectTransform).anchoredPosition = Vector2.zero;
			canvas.gameObject.SetActive(false);
		}

		public override void Load()
		{
			SocialManager.instance.onFriendsUpdate.RemoveAllListeners();
			SocialManager.instance.onFriendsUpdate.AddListener(OnFriendsUpdate);

			base.Load();
		}

		public override void Reload()
		{
			map      = Collection.CookBook.Map;

			base.Reload();
		}

		private void OnFriendsUpdate(FriendConnection fc = null)
		{
			// Grab friends
			friendList = SocialManager.GetFriends(ConnectionType.FACEBOOK);

			if(friendList.Count == 0) {
				friendList = null;
				return;
			}

			AchievementManager.TriggerEvent(EventTrigger.HAVE_FRIEND, null, friendList.Count, false);

			foreach(FriendConnection friend in friendList) {
				string exploreId = ExploreTemplates.GenerateId(friend);
				FriendExplore friendExplore = Collection.GetObject<FriendExplore>(exploreId);

				if(friend.connection == ConnectionType.FACEBOOK)
				{
					if(friendExplore == null) {
						ExploreTemplates.GenerateFriendExplore(friend);
					}
					else {
						ExploreTemplates.UpdateFriendExplore(friendExplore);
					}
				}
				else {
					if(friendExplore != null) {
						ExploreView view = null;
						if(modelToViewDictionary.TryGetValue(friendExplore, out view) && view != null) {
							Remove(view);
						}

						Remove(friendExplore);
					}
				}
			}

			Refresh();
		}

		void UpdateOfflineFriendViews() {
			List<FriendExplore> friends = Collection.GetGroup<FriendExplore>("explore", true);
			if(friends == null || friends.Count == 0)
				return;

			foreach(FriendExplore friend in friends) {
				// Try to find friend a spot previously used
				if(!friend.HasSlot()) {
					Slot slot = friend.GetSlotBySlotId();
					if (slot.CanOwn(friend))
						slot.SetOwner(friend);
				}

				ExploreView view = null;
				modelToViewDictionary.TryGetValue(friend, out view);

				if(view != null) {
					// If view is a friendview
					FriendItemView fiv = view as FriendItemView;
					if(fiv != null) {
						fiv.Slot = friend.HasSlot() ? friend.GetSlotBySlotId() : null;
						fiv.Refresh();
					}
				}
			}
		}

		void UpdateOnlineFriendViews() {
			// Clean up unused and order friends descending
			friendList.RemoveAll(item => (item == null || item.connection != ConnectionType.FACEBOOK));
			if(friendList.Count == 0) {
				UpdateOfflineFriendViews();
				return;
			}

			friendList = friendList.OrderByDescending(x => x == null || x.locations == null ? 0 : x.locations.Length).ToList();

			foreach(FriendConnection connection in friendList) {
				if(connection.locations == null || connection.locations.Length == 0)
					continue;

				string id = ExploreTemplates.GenerateId(connection);
				FriendExplore friend = Collection.GetObject<FriendExplore>(id);
				ExploreView view = null;

				if(friend == null)
					continue;
				
				modelToViewDictionary.TryGetValue(friend, out view);

				if(view == null)
					continue;
				
				FriendItemView fiv = view as FriendItemView;
				if(fiv != null) {
					fiv.Slot = null;
					for (int i = connection.locations.Length-1; i >= 0; i--) {
						string location = connection.locations[i];
						if(location == null)
							continue;
						
						connection.currentLocation = location;

						fiv.Connection = connection;
						Explore explore = Collection.GetObject<Explore>(connection.currentLocation);
						Slot slot = explore.GetSlotBySlotId();
						if (slot != null)
						{
							List<Slot> freeSlots = Collection.CookBook.Map.GetFreeSlotsAroundTarget(slot, 100f);

							while (freeSlots.Count > 0)
							{
								int index = UnityEngine.Random.Range(0, freeSlots.Count);
								Slot s = freeSlots[index];
								freeSlots.RemoveAt(index);
								if (s.CanOwn(friend))
								{
									(friend as IBindable).SlotId = s.SlotId;
									s.Owner = friend;
									fiv.Slot = s;
									break;
								}
							}
							if (fiv.Slot != null)
								break;
						}
					}

					fiv.Refresh();
				}
			}
		}

		void UpdateHuntViews() {
			List<HuntExplore> hunts = Collection.GetGroup<HuntExplore>("explore", true);
			foreach(HuntExplore hunt in hunts) {
				Slot slot = hunt.GetSlotBySlotId();
				if (slot.CanOwn(hunt)) {
					(hunt as IBindable).SlotId = slot.SlotId;
					slot.Owner = hunt;
					HuntItemView view = Game.ExploreView.Get(hunt) as HuntItemView;
					view.Slot = slot;
				}
			}
		}

		void UpdatePirateViews() {
		}

		protected override void ProcessViews()
		{
			UpdateHuntViews();
			UpdatePirateViews();

			if (friendList == null) {
				UpdateOfflineFriendViews();
			} else {
				UpdateOnlineFriendViews();
			}
		}

		public override void Add(ExploreView view)
		{
			base.Add(view);
		}

		public override void Remove(ExploreView view)
		{
			base.Remove(view);
		}

		public override void Add(Explore model)
		{
			ExploreView view = null;

			if (model.Discover != null && !model.Discover.Amount.IsFull() && model.Discover.IsLocked())
				model.Discover.Unlock();
			
			// Friends logic
			if (model is FriendExplore) {
				FriendConnection friendConnection = null;

				if (friendList != null) {
					friendConnection = friendList.Find(delegate(FriendConnection friend) {
						return (ExploreTemplates.GenerateId(friend) == model.Id);
					});
				}

				FriendItemView friendView = null;
				if (!modelToViewDictionary.TryGetValue(model, out view)) {
					friendView = PoolManager.Pools["views"].Spawn("FriendItemView", containerTransform).
						GetComponent<FriendItemView>();
					#if UNITY_EDITOR
					if (friendView == null)
						Debug.LogError("ExploreView:Add:not found: friendView");
					#endif
					
					friendView.gameObject.SetActive(VisibiltyChecker(model));
                    friendView.Init();
					friendView.Model = model;

					modelToViewDictionary.Add(model, friendView);
				}
				else
					friendView = view as FriendItemView;

				if (friendConnection != null && friendView != null) {
					friendView.Connection = friendConnection;
				}

				friendView.transform.localScale = Vector2.one;
			
			}
			else if (model is HuntExplore) {
				HuntItemView huntView = null;
				if (!modelToViewDictionary.TryGetValue(model, out view)) {
					huntView = PoolManager.Pools["views"].Spawn("HuntItemView", containerTransform).
						GetComponent<HuntItemView>();
					#if UNITY_EDITOR
					if (huntView == null)
						Debug.LogError("ExploreView:Add:not found: huntView");
					#endif
					
					huntView.gameObject.SetActive(VisibiltyChecker(model));
					huntView.Init();
					huntView.Model = model;

					modelToViewDictionary.Add(model, huntView);
				} else {
					huntView = view as HuntItemView;
				}
				Slot slot = (model as HuntExplore).GetSlotBySlotId();
				slot.SetOwner(model);
				huntView.Slot = slot;
				huntView.transform.localScale = Vector2.one;
				huntView.Refresh();
			}
			else if (model is PirateExplore) {
				PirateItemView pirateView = null;
				if (!modelToViewDictionary.TryGetValue(model, out view)) {
					pirateView = PoolManager.Pools["views"].Spawn("PirateItemView", containerTransform).
						GetComponent<PirateItemView>();
					#if UNITY_EDITOR
					if (pirateView == null)
						Debug.LogError("ExploreView:Add:not found: pirateView");
					#endif
					
					pirateView.gameObject.SetActive(VisibiltyChecker(model));
					pirateView.Init();
					pirateView.Model = model;

					modelToViewDictionary.Add(model, pirateView);
				} else {
					pirateView = view as PirateItemView;
				}
				Slot slot = (model as PirateExplore).GetSlotBySlotId();
				slot.SetOwner(model);
				pirateView.Slot = slot;
				pirateView.transform.localScale = Vector2.one;
				pirateView.Refresh();
			}

			// Regular views
			else
			{
				base.Add(model);

				if (modelToViewDictionary.TryGetValue(model, out view))
				{
					// Add slot
					Slot slot = model.GetSlotByOwnerId();
					slot.SetOwner(model);
					view.Slot = slot;
					// Initially refresh the view
					view.Refresh();
				}
			}
		}

		public RectTransform GetContent()
		{
			return content;
		}

		#region new fog of war
		public void UpdateFogOfWar()
		{
            // Define all positions of local slot positions
            // Local position of a slot is inverted and offsetted half a slot so it reflects the points
            int count = 0;
            slotPositions.Clear();
            foreach (ExploreView view in modelToViewDictionary.Values)
            {
				// skip blacklisted locations (pirate island)
				List<string> excluded=new List<string>(){"explore_damsel", "explore_marble_long", "explore_marble_short", "explore_marble_manual", };
                if ((view.Model.IsBlacklisted()) && 
                !(view.Model is HuntExplore) && 
                !(view.Model is PirateExplore) && 
                !excluded.Contains(view.Model.Id))
					continue;

				if(excluded.Contains(view.Model.Id) && 
					DamselManager.instance.GetCurrentState() != DamselStateType.Active && 
					!DamselManager.instance.IsCompleted()) 
					continue;

                Vector2 localPosition = (view.transform as RectTransform).anchoredPosition;            
                float posx = localPosition.x + 16f;
                float posy = -localPosition.y + 16f;
                if (view.Model is FriendExplore) {
					FriendItemView fiv = view as FriendItemView;
					if (fiv != null && fiv.Connection != null && fiv.Connection.currentLocation != null) {
						Explore currentLocation = Collection.GetObject<Explore>(fiv.Connection.currentLocation);
						if (currentLocation != null && currentLocation.IsLocked()) {
							continue;
						}
					} else {
						continue;
					}
				}

				// Add positions for fog of war
                slotPositions.Add(new Vector3(posx, posy, 128f));
				if (count++ == 0) {
					cameraBounds.center = new Vector3(posx, posy, 0);
					cameraBounds.size = Vector3.zero;
				} else {
					cameraBounds.Encapsulate(new Vector3(posx, posy, 0));
				}
			}

			/////////////LIVE EVENT SEGMENT/////////////
			if (!halloweenFOW) {
				Vector3 pos = new Vector3(1500, 1200, 320);
				slotPositions.Add(pos);
				cameraBounds.Encapsulate(pos);
			}

			if (!winterFOW) {
				Vector3 pos = new Vector3(1230, 1680, 320);
				slotPositions.Add(pos);
				cameraBounds.Encapsulate(pos);
			}

			if (!christmasFOW) {
				Vector3 pos = new Vector3(1065, 1630, 150);
				slotPositions.Add(pos);
				cameraBounds.Encapsulate(pos);
			}
			if (!valentinesFOW) {
				Vector3 pos = new Vector3(1040, 1096, 150);
				slotPositions.Add(pos);
				cameraBounds.Encapsulate(pos);
			}
            if (Collection.World.UsePirates)
            {
                Vector3 pos = new Vector3(1665, 710, 240);
                slotPositions.Add(pos);
                cameraBounds.Encapsulate(pos);
            }
            if (DamselManager.instance.IsTeased() || DamselManager.instance.IsCompleted())
            {
                Vector3 pos = new Vector3(360, 742, 300);
                cameraBounds.Encapsulate(pos);
            }
            if (TempleManager.instance.IsInitialized)
            {
                Vector3 pos = new Vector3(1435, 550, 300);
                cameraBounds.Encapsulate(pos);
            }

            // Set new map size
            fogSize = new Vector2(cameraBounds.size.x + viewport.rect.width, cameraBounds.size.y + viewport.rect.height);

            if (!useFogOfWar)
                return;

            updateRT = true;

            UpdateTerrain();
		}

		void OnRenderObject() {
            if (!useFogOfWar || !updateRT)
                return;

			updateRT = false;
            float stampSize = 128f;
			List<Vector3> positions;

            RenderTexture active = RenderTexture.active;

            // Set rendertarget and draw on it
            RenderTexture.active = fogRT;

            GL.PushMatrix();
            GL.LoadPixelMatrix(0, 2048, 2048, 0);
            GL.Clear(true, true, new Color(0, 0, 0, 1));

			if (slotPositions.Count >= 3) {
                // Convex hull with more than 3 points needs ConvexHull and Triangulator algorithm to render it
                positions = ConvexHull.convex_hull(slotPositions);
                Triangulator tri = new Triangulator(positions);
				List<int> inIndices = tri.Triangulate();

                fogStampMaterial.SetPass(0);

                GL.Begin(GL.TRIANGLES);

				for (int i = 0; i < inIndices.Count; i++) {
					int newIndex = inIndices[i];
					GL.Vertex3(positions[newIndex].x, positions[newIndex].y, 0);
				}

				GL.End();
			} else {
                positions = slotPositions;
            }

			if (positions.Count == 1) {
				Graphics.DrawTexture(new Rect(positions[0].x - stampSize * 0.5f, positions[0].y - stampSize * 0.5f, stampSize, stampSize), fogStamp);
			} else {
				for (int i = 0; i < positions.Count; i++) {
					Vector3 A = positions[i];
					Vector3 B = positions[(i + 1) % positions.Count];
                    DrawBetween(A, B, stampSize);
				}
			}

			// Draw extra positions
			if (DamselManager.instance.IsTeased() || DamselManager.instance.IsCompleted())
            {
				float stampSizeCustom = 300;
                Graphics.DrawTexture(new Rect(386 - stampSizeCustom * 0.5f, 750 - stampSizeCustom * 0.5f, stampSizeCustom, stampSizeCustom), fogStamp);
            }
			if (TempleManager.instance.IsInitialized) {
				float stampSizeTemple = 400;
				Graphics.DrawTexture(new Rect(1435 - stampSizeTemple * 0.5f, 550 - stampSizeTemple * 0.5f, stampSizeTemple, stampSizeTemple), fogStamp);
			}
			GL.PopMatrix();

            RenderTexture.active = active;
		}

        // Adjust lines length to make them look more circle
		private void DrawBetween(Vector3 A, Vector3 B, float SIZE)
		{
            float edgeStrength = 0.5f;
			float dist = Vector2.Distance(A, B);
            edgeStrength = 1 - (1 - edgeStrength) * dist/400;
			int count = Mathf.Max(2, Mathf.CeilToInt(dist / 4));

			for (int i = 1; i < count-1; i++)
			{
				float f = i / (float)(count-1);
				Vector2 v2 = Vector2.Lerp(A, B, f);

				float c = 1 - Mathf.Sin(f * Mathf.PI);
				float size = Mathf.Lerp(A.z, B.z, f) * (c - edgeStrength * (c - 1f));

				Graphics.DrawTexture(new Rect(v2.x - size*0.5f, v2.y - size*0.5f, size, size), fogStamp);
			}
		}
		#endregion
			
		#region bind the camera
		private Vector2 CameraOffset(Vector2 POS)
		{
			Vector2 result = Vector2.zero;
            float left  = -cameraBounds.max.x * content.localScale.x;
			float right = -cameraBounds.min.x * content.localScale.x;
            if (POS.x < left)
				result.x = POS.x - left;
			if (POS.x > right)
				result.x = POS.x - right;

            float bottom = cameraBounds.min.y * content.localScale.y;
			float top    = cameraBounds.max.y * content.localScale.y;
            if (POS.y < bottom)
				result.y = POS.y - bottom;
			if (POS.y > top)
				result.y = POS.y - top;

			return result;
		}

		private Vector2 CameraBind(Vector2 POS)
		{
			Vector2 offset = CameraOffset(POS);
			if (offset.x != 0)
				POS.x -= RubberDelta(offset.x);
			if (offset.y != 0)
				POS.y -= RubberDelta(offset.y);

			return POS;
		}
			
		private static float RubberDelta(float overStretching)
		{
			return (Mathf.Sign(overStretching) * Mathf.Pow(Mathf.Abs(overStretching), 0.9f));
		}
		#endregion

		void CameraPosClear()
		{
			cameraPos.Clear();
		}

		void CameraPosAdd()
		{
			cameraPos.Add(content.anchoredPosition);

			if (cameraPos.Count > 5)
				cameraPos.RemoveAt(0);
			
			_easeSpeed.x = (content.anchoredPosition.x - cameraPos[0].x) / cameraPos.Count;
			_easeSpeed.y = (content.anchoredPosition.y - cameraPos[0].y) / cameraPos.Count;
			_easeSpeed.z = (content.localScale.y - cameraPos[0].z) / cameraPos.Count;
		}

		protected override void Update()
		{
			if (!canvas.gameObject.activeSelf)
				return;

			base.Update();

			if (useFogOfWar && !fogRT.IsCreated())
				UpdateFogOfWar();


			if (Game.Navigation.Count > 1)
				return;

			int touchCount = Input.touchCount;

			// Rectify new location marker
			if (touchCount > 0 && NewLocationCoroutine != null) {
                if (DamselManager.instance.IsleView != null)
                {
                    if(!DamselManager.instance.IsleView.markedForNew)
                    {
                        StopCoroutine(NewLocationCoroutine);
                        NewLocationCoroutine = null;

                        if (couroutineLocalView != null)
                        {
                            couroutineLocalView.PlayShowNewAnimation();
                            couroutineLocalView = null;
                        }
						if(TempleManager.instance.MarkedForNew) {
							TempleManager.instance.PlayNext();
						}
                    }
                }
				else {
					StopCoroutine(NewLocationCoroutine);
					NewLocationCoroutine = null;

					if(couroutineLocalView != null ) {
						couroutineLocalView.PlayShowNewAnimation();
						couroutineLocalView = null;
					}

					if(TempleManager.instance.MarkedForNew) {
						TempleManager.instance.PlayNext();
					}
				}
			}

			// Reset all variables and perform easing behaviour
			if (touchCount == 0) {
				if (lastTouchCount != 0) {
					_easing = true;
					_panning = false;
				}
			}
			// SINGLE TOUCH BEHAVIOUR
			else if (touchCount == 1) {
				Touch touch = Input.touches[0];
                Vector2 pos = viewport.InverseTransformPoint(mapCamera.ScreenToWorldPoint(touch.position));

				if (touch.phase == TouchPhase.Began || lastTouchCount != 1) {
					_easing = false;
					_panning = true;
					initialPosition = content.anchoredPosition;

					initialPress = pos;
					CameraPosClear();
				}
				else if (touch.phase == TouchPhase.Moved) {
					if (_panning) {
						content.anchoredPosition = CameraBind(initialPosition + (pos - initialPress));
						CameraPosAdd();
						UpdateTerrain();
					}
				}
				else if (touch.phase == TouchPhase.Ended) {
					// No longer panning
					_easing = true;
					_panning = false;
				}
			}
			// TWO TOUCH BEHAVIOUR
			else if (touchCount == 2) {
				_panning = true;
				_easing = false;

				Touch touch0 = Input.touches[0];
				Touch touch1 = Input.touches[1];

				float deviceDistance = Mathf.Max(0, Vector2.Distance(touch0.position, touch1.position));
				Vector2 devicePos = viewport.InverseTransformPoint(mapCamera.ScreenToWorldPoint((touch0.position + touch1.position) * 0.5f));
				if(lastTouchCount != 2) {
					initialDistance = deviceDistance;
					initialScale = content.localScale;

					//devices position same as object position
					initialPosition = content.anchoredPosition;

					//device position in object coordinates
					initialPress = devicePos;

					CameraPosClear();
				}

				//zoom limits
				float scaleOfDistances = deviceDistance / initialDistance;
				float contentScale = initialScale.x * scaleOfDistances;
				//resolution on min scale-step corrected
				float minScale = Mathf.Max(viewport.rect.width / content.sizeDelta.x, viewport.rect.height / content.sizeDelta.y);
				if (contentScale < minScale)
					scaleOfDistances = minScale / initialScale.x;
				else if (contentScale > maxZoom)
					scaleOfDistances = maxZoom / initialScale.x;

				content.localScale = initialScale * scaleOfDistances; 

				content.anchoredPosition = CameraBind(devicePos - scaleOfDistances * (devicePos - (initialPosition + (devicePos - initialPress))));

				UpdateTerrain();
			}

			lastTouchCount = touchCount;
		}

		void LateUpdate()
		{
			if (!_easing)
				return;

			Vector2 currentOffset = CameraOffset(content.anchoredPosition);
			if (currentOffset == Vector2.zero && _easeSpeed == Vector3.zero) {
				_easing = false;
				return;
			}

			// Ease into position if were out of bounds
			Vector3 easePos = content.anchoredPosition;
			for (int axis = 0; axis < 2; axis++) {
				if (currentOffset[axis] != 0f)
					_easeSpeed[axis] = -currentOffset[axis] * 0.2f;

				if (_easeSpeed[axis] != 0f) {
					easePos[axis] += _easeSpeed[axis];
					_easeSpeed[axis] *= 0.9f;

					if (Mathf.Abs(_easeSpeed[axis]) < 1f)
						_easeSpeed[axis] = 0f;
				} else {
					_easeSpeed[axis] = 0f;
				}
			}
				
			if (_easeSpeed == Vector3.zero)
				_easing = false;
			else {
				content.anchoredPosition = easePos;
				UpdateTerrain();
			}
		}

        protected override bool CreationChecker(Explore model)
        {
            if (!string.IsNullOrEmpty(model.Generated))
            {

            }
            return base.CreationChecker(model);
        }

        protected override bool VisibiltyChecker(Explore model)
        {
            return !model.IsLocked() && (!model.IsBlacklisted() || model is HuntExplore || model is PirateExplore);
        }

		public override void Refresh() {
			base.Refresh();

			UpdateTerrain();
			UpdateTags();
			if(CurrentView) {
				Focus(CurrentView);
			}
		}

		public override void UpdateTags()
		{
            base.UpdateTags();
            bool newFlag = false;
            TagType type = TagType.Normal;

			for (int i = 0; i < viewList.Count; i++) {
				if (viewList [i].Model.IsNew) {
				    if (viewList[i].Model is PirateExplore)
				        type = TagType.Pirates;
                    else if (viewList[i].Model == HuntManager.GetCurrentHunt())
                        type = TagType.Hunt;
				    else
				        type = TagType.Normal;

                    newFlag = true;
					break;
				}
			}

			if(newFlag && !isDialOpen)
			{
                var tagInfo = handleTagManager.AddTag(type, null, handleContainer);
                if (tagInfo != null)
                {
                    tagInfo.Orientation = Type;
                    tagInfo.SetPadding(5, 15);
                    tagInfo.Animate = true;
                }
			}
			else {
				handleTagManager.RemoveTag(null);
			}

			for (int i = 0; i < viewList.Count; i++) {
				RectTransform r = viewList[i].transform as RectTransform;
				if (viewList [i].Model.IsNew) {
				    Tag tagInfo = null;
                    if (viewList[i].Model == HuntManager.GetCurrentHunt())
                        tagInfo = groupTagManager.AddTag(TagType.Hunt, viewList[i], r);
                    else if (viewList[i].Model is PirateExplore)
                        tagInfo = groupTagManager.AddTag(TagType.Pirates, viewList[i], r);
                    else
				        tagInfo = groupTagManager.AddTag(TagType.Normal, viewList[i], viewList[i].GetTagParent());
     
                    if(tagInfo != null)
                    {
						tagInfo.Orientation = GroupOrientation.Bottom;
                        tagInfo.SetOffset(new Vector2(0, 0));
                        tagInfo.SetPadding(12, 17);
						tagInfo.Animate = true;
                    }
				}
				else {
                    groupTagManager.RemoveTag(viewList[i]);
				}
			}
		}

		private Vector2 FindPointOnRectangle(Rect rect, Rect target) {
			Vector2 closestPoint = new Vector2();

			return closestPoint;
		}

		private Rect GetScreenCoordinates(RectTransform uiElement)
		{
			var worldCorners = new Vector3[4];
			uiElement.GetWorldCorners(worldCorners);
			return new Rect(
                worldCorners[0].x,
                worldCorners[0].y,
                worldCorners[2].x - worldCorners[0].x,
                worldCorners[2].y - worldCorners[0].y);
		}

		#region UNITY TRIGGERS
		protected override void OnHandleDown(PointerEventData data) {
			if (Game.BuildView.IsOpen || Game.ForageView.IsOpen || Game.LaborView.IsOpen)
				return;
			if (!Game.Instance.TutorialCanOpen("explore"))
				return;
			
			base.OnHandleDown(data);
		}
		#endregion

		#region HANDLE ANIMATIONS
		protected override IEnumerator OpenHandleAnimation() {
			handleTransform.DOKill();
			handleTransform.DOAnchorPos(new Vector2(0, handleEndDistance), durationHandleShow).SetEase(Ease.InOutBack);

			yield return StartCoroutine(base.OpenHandleAnimation());
			yield return new WaitForSeconds(durationHandleShow);
		}

		protected override IEnumerator CloseHandleAnimation() {
			handleTransform.DOKill();
			handleTransform.DOAnchorPos(new Vector2(0, handleStartDistance), durationHandleHide).SetEase(Ease.InOutBack);

			yield return new WaitForSeconds(durationHandleShow);
			yield return StartCoroutine(base.CloseHandleAnimation());
		}
		#endregion

		#region VIEW OPENING ANIMATIONS
		protected override IEnumerator OpenDialStart() {
			Input.multiTouchEnabled = true;

			mapCamera.enabled = true;
			rectMask.enabled = true;
			Game.Instance.CurrentCamera = null;
			handleCanvas.worldCamera = mapCamera;
			handleTransform.anchoredPosition = new Vector2((transform as RectTransform).anchoredPosition.x, handleTransform.anchoredPosition.y);
			handleCanvas.sortingOrder = 106;

			yield return null;

			if (CurrentView)
            {
                content.anchoredPosition = Vector3.Scale(-RectTransformUtility.CalculateRelativeRectTransformBounds(content, 
					CurrentView.transform as RectTransform).center, content.localScale);
			}
            UpdateFogOfWar();
			yield return StartCoroutine(base.OpenDialStart());
        }

		protected override IEnumerator OpenDialAnimation() {
            FindNewLocationAndHideIt();

			dialTransform.DOKill();
            dialTransform.anchoredPosition = new Vector2(0, rectTransform.rect.height);
			yield return null;
			canvas.gameObject.SetActive(true);
            dialTransform.DOAnchorPos(new Vector2(0, dialEndDistance), durationDialShow).SetEase(Ease.InOutBack);

			handleTransform.DOKill();
            handleTransform.DOAnchorPos(new Vector2(0, handleContainer.rect.height - rectTransform.rect.height + handleOffset), durationDialShow).SetEase(Ease.InOutBack);

			yield return StartCoroutine(base.OpenDialAnimation());
			yield return new WaitForSeconds(durationDialShow);
		}

		protected override IEnumerator OpenDialEnd() {
			Game.Instance.CurrentCamera = mapCamera;
			rectMask.enabled = false;
            guiCamera.enabled = false;
			yield return StartCoroutine(base.OpenDialEnd());

			NewLocationCoroutine = StartCoroutine(PlayShowNewLocationIfPossible());
		}

        ExploreView newExploreView = null;
        protected void FindNewLocationAndHideIt()
        {
            if (DamselManager.instance.IsleView != null && DamselManager.instance.IsleView.markedForNew)
                return;
            
            for (var i = 0; i < viewList.Count; i++)
            {
                var r = viewList[i].transform as RectTransform;
                if (viewList[i].Model.IsNew)
                {
                    if(viewList[i].Model == HuntManager.GetCurrentHunt())
                        continue;
                    if(viewList[i].Model is PirateExplore)
                        continue;
                    if(viewList[i].Model is FriendExplore)
                        continue;
                    if (newExploreView == null)
                    {
                        newExploreView = viewList[i];
                    }
					else if (TempleManager.instance.IsInitialized) {
						if (viewList[i] != null && TempleManager.instance.explores.Contains (viewList[i].Model.Id)) {
							newExploreView = viewList[i];
							break;
						}
					} else {
						// only find one new explore, and we set it to hide
						break;
					}
                }
            }

            if (newExploreView != null)
                newExploreView.Hide();
        }

        ExploreView couroutineLocalView = null;
		protected IEnumerator PlayShowNewLocationIfPossible()
		{
            if (DamselManager.instance.IsleView != null && DamselManager.instance.IsleView.markedForNew)
            {
				float timer = 0;
				content.localScale = Vector3.one;

				Vector3 startPosition = content.anchoredPosition;
				Vector3 islePosition = DamselManager.instance.IsleView.rectTransform.anchoredPosition;
				Vector3 isleCenter = DamselManager.instance.IsleView.rectTransform.rect.center;
				Vector3 targetAnchoredPosition = new Vector3(islePosition.x + isleCenter.x, islePosition.y + isleCenter.y, 0) * -1;

				do
				{
					timer += Time.deltaTime * 0.5f;
					content.anchoredPosition = Vector2.Lerp(startPosition, targetAnchoredPosition, DOVirtual.EasedValue(0, 1, timer, Ease.InOutQuad));
					UpdateTerrain();
					yield return null;
				}
				while (timer < 1);
                DamselManager.instance.IsleView.AnimateNext();
				yield break;
			}

            couroutineLocalView = newExploreView;
            newExploreView = null;

            if (couroutineLocalView != null)
			{
				float timer = 0;
                content.localScale = Vector3.one;

				Vector3 startPosition = content.anchoredPosition;
                Vector3 targetAnchoredPosition = (couroutineLocalView.transform as RectTransform).anchoredPosition * -1;

				do
				{
					timer += Time.deltaTime * 0.5f;
					content.anchoredPosition = Vector2.Lerp(startPosition, targetAnchoredPosition, DOVirtual.EasedValue(0, 1, timer, Ease.InOutQuad));
					UpdateTerrain();
					yield return null;
				}
				while (timer < 1);
				if (TempleManager.instance.MarkedForNew) {
					TempleManager.instance.PlayNext ();
				}
                if (couroutineLocalView != null)
                {
                    couroutineLocalView.PlayShowNewAnimation();
                    couroutineLocalView = null;
                }
			}
			else if (TempleManager.instance.MarkedForNew) {
				TempleManager.instance.PlayNext ();
			}
		}

        protected void CancelNewLocationCoroutine()
        {
        }

		#endregion

		#region VIEW CLOSING ANIMATIONS
		protected override IEnumerator CloseDialStart() {
			rectMask.enabled = true;
			Input.multiTouchEnabled = false;
			handleTransform.anchoredPosition = new Vector2(0, handleTransform.anchoredPosition.y);

			handleCanvas.worldCamera = guiCamera;
			guiCamera.enabled = true;
			Game.Instance.CurrentCamera = null;
			
			yield return StartCoroutine(base.CloseDialStart());
		}

		protected override IEnumerator CloseDialAnimation() {
			dialTransform.DOKill();
			dialTransform.DOAnchorPos(new Vector2(0, dialStartDistance), durationDialHide).SetEase(Ease.InOutBack);

			handleTransform.DOKill();
			handleTransform.DOAnchorPos(new Vector2(0, handleEndDistance), durationHandleHide).SetEase(Ease.InOutBack);

			yield return StartCoroutine(base.CloseDialAnimation());
			yield return new WaitForSeconds(durationHandleHide);
		}

		protected override IEnumerator CloseDialEnd() {
			guiCamera.enabled = true;
			Game.Instance.CurrentCamera = null;
			rectMask.enabled = false;
			canvas.gameObject.SetActive(false);
            handleCanvas.sortingOrder = 6;
			yield return StartCoroutine(base.CloseDialEnd());
		}
		#endregion

		#region CONTENT UPDATE
		private void UpdateTerrain() {
			float x = Mathf.Ceil(content.anchoredPosition.x);
			float y = Mathf.Ceil(content.anchoredPosition.y);

			content.anchoredPosition = new Vector2(x, y);
			float s = content.localScale.x;

			if (winterTimer != null) {
				winterTimer.transform.localScale = new Vector3(1f / content.localScale.x, 1f / content.localScale.y, 1f);
			}

			if (pirateTimer != null) {
				pirateTimer.transform.localScale = new Vector3(1f / content.localScale.x, 1f / content.localScale.y, 1f);
			}

			if (damselTimer != null) {
				damselTimer.transform.localScale = new Vector3(1f / content.localScale.x, 1f / content.localScale.y, 1f);
			}

			terrain.uvRect = new Rect(-(x + terrain.rectTransform.rect.width*0.5f)  / (content.sizeDelta.x * s),
				1 - (y + (terrain.rectTransform.rect.height - terrain.rectTransform.sizeDelta.y) * 0.5f) / (content.sizeDelta.y * s),
				terrain.rectTransform.rect.width / (terrain.mainTexture.width * s),
				terrain.rectTransform.rect.height / (terrain.mainTexture.height * s));

			if (oldX != (int)x || oldY != (int)y) {
                UpdateTags();
			}

			oldX = (int)x;
			oldY = (int)y;
		}
		#endregion

		public void SnapshotThumb(ExploreView view) {
			SnapshotThumb(view, locationThumbImage);
		}
		public void SnapshotThumb(string locationId, RawImage icon) {
			icon.texture = terrain.mainTexture;
			Explore explore = Collection.GetObject<Explore>(locationId);
			if (explore == null) {
				return;
			}

			ExploreView view = null;
			modelToViewDictionary.TryGetValue(explore, out view);

			if(view != null) {
                SnapshotThumb(view, icon);
			}
		}

        public void SnapshotThumb(ExploreView view, RawImage icon) {
			if (view == null) {
				return;
			}

            // create rect which is centered around view in size of icon
			Vector2 size = icon.rectTransform.sizeDelta;
			float w = terrain.mainTexture.width;
			float h = terrain.mainTexture.height;
			Vector2 p = (view.transform as RectTransform).anchoredPosition;

            // map uvs to target view
            icon.uvRect = new Rect(
				Mathf.Ceil(p.x) / w, 				// x
				1f + Mathf.Ceil(p.y - size.y) / h, 	// y
				size.x / w, 						// width
				size.y / h 							// height
			);
		}

		public void Deselect(Explore explore)
		{
			if(currentModel != explore)
				return;

			for(int i = viewList.Count-1; i >= 0; i--)
			{
				if(viewList[i].Model != explore)
				{
					Select(viewList[i]);
					Focus(viewList[i]);
					break;
				}
			}
		}

		protected override void AutoSelect() {
            Explore selectedExplore = LoadCurrent();
            // if the selected explore no longer exists, set as null
            if (selectedExplore != null && Collection.GetObject<Explore>(selectedExplore.Id) == null)
            {
                selectedExplore = null;
            }
            if (selectedExplore != null)
            {
                if (selectedExplore.IsLocked() || selectedExplore.IsBlacklisted())
                {
                    selectedExplore = null;
                    SaveCurrent(null);
                }
            }
			if(selectedExplore == null && viewList.Count > 0) {
				for (int i = viewList.Count - 1; i >= 0; i--) {
					// skip blacklisted locations (pirate island)
					if (viewList [i].Model.IsBlacklisted())
						continue;

                    // skip this for now to get towards next quest
					if (viewList[i].Model != null && viewList[i].Model.Id == "explore_xmas")
						continue;
					
					if (TempleManager.instance.explores.Contains(viewList[i].Model.Id) & viewList[i].Model.IsNew)
						continue;
					
					Select(viewList[i].Model);
					break;
				}

			} else {
				if (selectedExplore == null && viewList.Count == 0) {
					return;
				}

				if(selectedExplore != null && selectedExplore == currentModel)
					return;

				if(selectedExplore != null && selectedExplore != currentModel && viewList.Count > 0)
					Select(selectedExplore);
			}
		}

		public override void Select(ExploreView view)
		{
			base.Select(view);
			if(view != null)
				Select(view.Model);
		}

		public override void Focus(ExploreView view) {
			FriendItemView fiv = view as FriendItemView;
			// Rework for proper incognito pic
			if (fiv != null && fiv.Connection != null && fiv.Connection.image != null) {
				locationThumbImage.texture = fiv.Connection.image;
                locationThumbImage.uvRect = new Rect(0, 0, 1, 1);
			}
			else {
				locationThumbImage.texture = terrain.mainTexture;
                SnapshotThumb(view);
			}
            Focus(view.Model);

            // POP EFFECT
            if (useBlobDistort)
            {
                ImageEffectDistort blob = mapCamera.GetComponent<ImageEffectDistort>();
                if (blob != null)
                    blob.StartIt(mapCamera.WorldToScreenPoint(view.transform.position + new Vector3(16, -16, 0)), 0.8f);
            }
        }

		#region others
		public override void PlaySoundComplete()
		{
			AudioController.Play("task_complete");
		}
		#endregion

		protected override void OnDestroy() {
			terrain.material = null;

			if (RenderTexture.active == fogRT)
				RenderTexture.active = null;
			RenderTexture.ReleaseTemporary(fogRT);
			fogRT = null;

			base.OnDestroy();
		}


		protected override void Tick() {

        }
	}
}
