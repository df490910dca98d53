/*
 * Keeps a player's game saves, save-slot info and server time in sync with PlayFab, logging in
 * either by device custom ID or by Facebook access token and linking the two. Each successful
 * login sets the connected flag and then fetches the inventory, the info record and the server
 * time. The info record's current slot picks which of the rotating save keys is read or written.
 * Saves, loads and forced recovery share the _isBusy flag and report back through UnityEvents
 * wired in Init, so OnSave and OnLoad run as the follow-up of each request. Inventory items are
 * consumed one by one, and each catalog item's CustomData JSON is turned into in-game grants.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using Facebook.Unity;

using PlayFab;
using PlayFab.ClientModels;
using Utils.MiniJSON;

using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;


using TinkerIsland.Game.Garden;

using KongregateAPI;

public class PlayfabConnection : BaseConnection
{
	/// <summary>
	/// Set by ForceSaveGame and cleared in OnSave. It lets CanSave pass even when Hourglass is not
	/// enforcing server time or the wait since lastSave has not elapsed.
	/// </summary>
	private bool forceSaveGame;

	private string entityId;
	private string entityType;
	/// <summary>
	/// Guards SaveGame and LoadGame against overlapping requests. It is cleared by OnSave, OnLoad,
	/// the load result callback and every save failure path.
	/// </summary>
	private bool _isBusy;
	/// <summary>
	/// Size of the save ring: slots saveGame0 through saveGame4, chosen by currentInfo.current.
	/// </summary>
	private const int MAX_NUM_OF_SAVE_GAMES = 5;
	/// <summary>
	/// Key prefixes in PlayFab user data. The slot number is appended to saveKey, recoverKey is
	/// read by ForceRecovery and removed on every save, and infoKey holds the serialized
	/// GameStateInfo.
	/// </summary>
	const string saveKey = "saveGame";
	const string recoverKey = "recover";
	const string infoKey = "info";

	private bool _connected;
	/// <summary>
	/// Set after a Facebook link succeeds or hits an already-claimed account, so the next OnInfo
	/// can offer the recovery prompt once.
	/// </summary>
	private bool _checkSaveGame;
	private bool _isSwitching;
	private bool _isConnecting;

	/// <summary>
	/// Starts at MinValue so the first CanSave check passes as soon as Hourglass enforces server
	/// time. Example: with lastSave at 12:00 and a 10-minute wait, ProjectedNow 12:05 gives false
	/// unless forced, while 12:11 gives true.
	/// </summary>
	System.DateTime lastSave = System.DateTime.MinValue;
	System.TimeSpan waitTime = System.TimeSpan.FromMinutes(10);

	private string playfabId;
	/// <summary>
	/// Track which login route the session used. Both can be true right after linking, until
	/// RemoveCustomId succeeds.
	/// </summary>
	private bool _connectededWithCustomId;
	private bool _connectededWithFB;

	public void ForceSaveGame()
	{
		forceSaveGame = true;
	}

	public bool CanSave
	{
		get
		{
			// Without server-time enforcement, only a forced save may go through.
			if (!DriftwoodIsland.Data.Hourglass.IsEnforced && !forceSaveGame) return false;
			return (lastSave + waitTime < DriftwoodIsland.Data.Hourglass.ProjectedNow || forceSaveGame);
		}
	}

	public bool IsConnecting
	{
		get { return this._isConnecting; }
	}

	public bool IsSwitching
	{
		get { return this._isSwitching; }
		set { this._isSwitching = value; }
	}

	public string PlayfabId
	{
		get
		{
			return this.playfabId;
		}
	}

	int numSaves = 1;

	#region Unity Methods

	/// <summary>
	/// Registers the handlers that finish each request. Without the onSave listener, a successful
	/// save would leave _isBusy set and block all later saves.
	/// </summary>
	public override void Init(SocialManager MANAGER)
	{
		base.Init(MANAGER);

		PlayFabSettings.TitleId = "YOUR_TITLE_ID"; // Please change this value to your own titleId from PlayFab Game Manager

		onLoad.AddListener(new UnityAction<GameDataInfo>(OnLoad));
		onSave.AddListener(new UnityAction<GameDataInfo>(OnSave));
		onForceRecovery.AddListener(new UnityAction<GameDataInfo>(OnForceRecovery));
		onInfo.AddListener(new UnityAction<GameStateInfo>(OnInfo));
	}

	void OnDestroy()
	{
		// Stops UpdatePirates and DelayedLoad coroutines that may still be waiting on game state.
		this.StopAllCoroutines();
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	/// <summary>
	/// On resume (pauseStatus false), refetch the inventory so items added in the meantime get
	/// consumed.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (!this.IsConnected) return;
		if (!pauseStatus)
		{
			this.GetInventory();
		}
	}
	#endregion

	public override bool IsConnected
	{
		// Requires both the base enabled flag and a successful PlayFab login in this session.
		get { return (this.isEnabled && _connected); }
	}

	public override bool IsLoggedIn
	{
		get { return (!this.IsConnected) ? false : true; }
	}

	#region Kong Methods
	public void LinkWithKongregate(string playerId, string authToken)
	{
		if (!this.IsConnected) return;
	}
	#endregion

	#region Playfab Methods

	/// <summary>
	/// Acts only when both login routes are marked connected, unlinking the device ID from the
	/// account. Errors are ignored, which leaves the custom-ID flag set.
	/// </summary>
	void RemoveCustomId()
	{
		if (!this.IsConnected || !_connectededWithCustomId || !_connectededWithFB) return;
		var request = new UnlinkCustomIDRequest { CustomId = SystemInfo.deviceUniqueIdentifier };

		PlayFabClientAPI.UnlinkCustomID(request,
			(result) =>
			{
				this._connectededWithCustomId = false;
			},
			(error) =>
			{
			});

	}

	/// <summary>
	/// Attaches the current Facebook token to the account already logged in by device ID. Without
	/// that device login it only clears the connecting flag and falls back to local time.
	/// </summary>
	void LinkWithFB(bool isLoggedIn)
	{
		if (!this.IsConnected || !_connectededWithCustomId)
		{
			this._isConnecting = false;
			Hourglass.EnforceServerTime(false, System.DateTime.UtcNow);
			return;
		}
		// If the account is already marked as Facebook-linked but no token is held, a refresh is
		// requested instead. OnRefreshToken then re-enters ConnectWithFB.
		if (_connectededWithFB && isLoggedIn)
		{
			if (AccessToken.CurrentAccessToken == null || string.IsNullOrEmpty(AccessToken.CurrentAccessToken.TokenString))
			{
				var conn = SocialManager.GetConnection<FacebookConnection>();
				if (conn != null)
				{
					conn.RefreshAccessToken(OnRefreshToken);
					Hourglass.EnforceServerTime(false, System.DateTime.UtcNow);
				}
				return;
			}
		}

		this._isConnecting = true;
		PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest()
		{
			AccessToken = AccessToken.CurrentAccessToken.TokenString,
		},
		(result) =>
		{

			this._connectededWithFB = true;
			this._connected = true;
			// The "_fb" suffix separates the Facebook-linked id from the plain value set by
			// ConnectWithCustomId.
			Game.Instance.PlayfabId = this.playfabId + "_fb";
			this.RemoveCustomId();
			this._checkSaveGame = true;
			this._isConnecting = false;
			GetTime();
			GetInfo();
			GetInventory();


		}, (error) =>
		{
			// The Facebook account already belongs to another PlayFab account. Clearing the
			// custom-ID flag sends ConnectWithFB down the LoginWithFacebook branch, which switches
			// to that account.
			if (error.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed)
			{
				this._connectededWithCustomId = false;
				this._connected = false;
				this._checkSaveGame = true;
				this.ConnectWithFB(isLoggedIn);
			}
			else
			{
				this._isConnecting = false;
				// For other errors, log in by device again only if the PlayFab session itself was
				// lost.
				if (!PlayFabClientAPI.IsClientLoggedIn())
				{
					ConnectWithCustomId();
				}
			}

		});
	}

	/// <summary>
	/// Entry point whenever the Facebook login state changes. It either refreshes data for an
	/// existing Facebook session, links or logs in with the token, or falls back to device login.
	/// </summary>
	public void ConnectWithFB(bool facebookLoggedIn)
	{

		// On Facebook logout, forget both routes so the later branches start a fresh device login.
		if (this._connectededWithFB && !facebookLoggedIn)
		{
			this._connectededWithFB = false;
			this._connectededWithCustomId = false;
			this._connected = false;
		}

		if (!this.isEnabled)
		{
			Hourglass.EnforceServerTime(false, System.DateTime.UtcNow);
			this._isConnecting = false;
			return;
		}

		// An existing Facebook session only refreshes its data instead of logging in again;
		// without a usable server clock it falls back to local time.
		if (_connectededWithFB && facebookLoggedIn && PlayFabClientAPI.IsClientLoggedIn())
		{
			if (!Hourglass.CanCheck)
			{
				Hourglass.EnforceServerTime(false, System.DateTime.UtcNow);
			}
			else
			{
				GetInventory();
				GetInfo();
				GetTime();
			}

			this._isConnecting = false;
			return;
		}

		if (facebookLoggedIn && AccessToken.CurrentAccessToken != null && !string.IsNullOrEmpty(AccessToken.CurrentAccessToken.TokenString))
		{
			// A device-login session links the token to its account; otherwise the token logs in
			// directly, with CreateAccount making a new account on first use.
			if (_connectededWithCustomId)
			{
				LinkWithFB(facebookLoggedIn);
			}
			else
			{
				this._isConnecting = true;
				PlayFabClientAPI.LoginWithFacebook(new LoginWithFacebookRequest()
				{
					TitleId = PlayFabSettings.TitleId,
					CreateAccount = true,
					AccessToken = AccessToken.CurrentAccessToken.TokenString,
				},
				(result) =>
				{
					entityId = result.EntityToken.Entity.Id;
					entityType = result.EntityToken.Entity.Type;
					playfabId = result.PlayFabId;
					Game.Instance.PlayfabId = this.playfabId + "_fb";
					this._connected = true;
					this._connectededWithFB = true;
					GetInventory();
					GetInfo();
					GetTime();
					this._isConnecting = false;
					OnUpdate.Invoke();
				}, (error) =>
				{
				    if (!Hourglass.CanCheck)
				    {
				        Hourglass.EnforceServerTime(false, System.DateTime.UtcNow);
				        this._isConnecting = false;
				        return;
				    }

				    var conn = SocialManager.GetConnection<FacebookConnection>();
					// An invalid token triggers a refresh, and OnRefreshToken retries. Any other
					// error falls back to device login.
					if (error.Error == PlayFabErrorCode.InvalidFacebookToken)
					{

						if (conn != null)
						{
							conn.RefreshAccessToken(OnRefreshToken);
							Hourglass.EnforceServerTime(false, System.DateTime.UtcNow);
						}
					}
					else
					{
						this.ConnectWithCustomId();
					}
				});
			}
		}
		else
		{
			if (!facebookLoggedIn)
			{
				ConnectWithCustomId();
			}
		}

		// Fires right away, before any asynchronous callback, so listeners see the connecting
		// state; success callbacks fire it again.
		OnUpdate.Invoke();
	}


	/// <summary>
	/// Retries the Facebook route only when the refresh returned a token with a user id. Otherwise
	/// it logs in by device, unless that login already exists.
	/// </summary>
	void OnRefreshToken(IAccessTokenRefreshResult result)
	{
	    if (!Hourglass.CanCheck)
	    {
	        Hourglass.EnforceServerTime(false, System.DateTime.UtcNow);
	        return;
	    }

		var conn = SocialManager.GetConnection<FacebookConnection>();
		if (string.IsNullOrEmpty(result.Error) && result.AccessToken != null && !string.IsNullOrEmpty(result.AccessToken.UserId) && conn != null)
		{
			this.ConnectWithFB(conn.IsLoggedIn);
		}
		else
		{
			if (!this._connectededWithCustomId)
			{
				this.ConnectWithCustomId();
			}
		}
	}

	/// <summary>
	/// Logs in with SystemInfo.deviceUniqueIdentifier, and CreateAccount makes the first run create
	/// the account. A live device session only refreshes data.
	/// </summary>
	void ConnectWithCustomId()
	{
		if (!this.isEnabled)
		{
			return;
		}
		if (_connectededWithCustomId && PlayFabClientAPI.IsClientLoggedIn())
		{
			if (!Hourglass.CanCheck)
			{
				Hourglass.EnforceServerTime(false, System.DateTime.UtcNow);
			}
			else
			{
				GetInventory();
				GetInfo();
				GetTime();
			}
			this._isConnecting = false;
			return;
		}
		LoginWithCustomIDRequest request = new LoginWithCustomIDRequest()
		{
			TitleId = PlayFabSettings.TitleId,
			CreateAccount = true,
			CustomId = SystemInfo.deviceUniqueIdentifier,
		};
		this._isConnecting = true;

		PlayFabClientAPI.LoginWithCustomID(request, (result) =>
		{
			entityId = result.EntityToken.Entity.Id;
			entityType = result.EntityToken.Entity.Type;
			playfabId = result.PlayFabId;
			// No suffix here, unlike the Facebook routes, so the device account id is used as is.
			Game.Instance.PlayfabId = this.playfabId;
			this._connected = true;
			this._connectededWithCustomId = true;
			GetInventory();
			GetInfo();
			GetTime();
			OnUpdate.Invoke();
			this._isConnecting = false;
		}, (error) =>
		{
			// A failed login is treated like GetTime's unavailable case: the connection is marked
			// slow or offline and local UTC time is enforced.
			Hourglass.SetInternetSpeed(true);
			Hourglass.EnforceServerTime(false, System.DateTime.UtcNow);
			this._isConnecting = false;
		});

		OnUpdate.Invoke();
	}

	public override void Connect()
	{
		if (!this.isEnabled)
		{
			return;
		}
	}

	public override void Logout()
	{
		
	}

	/// <summary>
	/// Passes all title data key/value pairs to GlobalSettings; errors are only logged.
	/// </summary>
	public void UpdateTitleData()
	{
		if (!this.IsConnected) return;
		PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(),
		(result) =>
		{
			GlobalSettings.ParsePlayfab(result.Data);
		}, 
		(error) =>
		{
			Debug.Log(error.ErrorMessage);
		});
	}

	/// <summary>
	/// First step of the gift chain GetInventory, GetCatalogItems, ConsumeItems and ConsumeItem.
	/// Title data is refreshed alongside, and items is rebuilt from scratch on each success.
	/// </summary>
	private void GetInventory()
	{
		if (!this.IsConnected)
		{
			return;
		}
		this.UpdateTitleData();
		PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(),
		(result) =>
		{
			items.Clear();
			foreach (var i in result.Inventory)
			{
				Debug.Log(i.ItemInstanceId);
				items.Add(i.ItemInstanceId, i);
			}
			// An empty inventory ends the chain before the catalog is fetched.
			if (items.Count > 0)
			{
				this.GetCatalogItems();
			}

		},
		(error) =>
		{
		});
	}

	void GetCatalogItems()
	{
		if (!this.IsConnected)
		{
			return;
		}
		// The catalog is cached after the first fetch, so later inventory refreshes go straight to
		// consuming.
		if (catalogItems.Count > 0)
		{
			this.ConsumeItems();
			return;
		}
		PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(),
		(result) =>
		{
			catalogItems = new Dictionary<string, CatalogItem>();
			foreach (var item in result.Catalog)
			{
				catalogItems.Add(item.ItemId, item);
			}
			this.ConsumeItems();
		},
		(error) =>
		{

		});
	}

	Dictionary<string, ItemInstance> items = new Dictionary<string, ItemInstance>();
	Dictionary<string, CatalogItem> catalogItems = new Dictionary<string, CatalogItem>();

	/// <summary>
	/// Does nothing unless both the inventory and the catalog are loaded, then consumes every
	/// listed instance.
	/// </summary>
	public void ConsumeItems()
	{
		Debug.Log("Consume Items");
		if (items.Count == 0)
		{
			return ;
		}
		if (catalogItems.Count == 0)
		{
			return;
		}
		foreach (var item in this.items)
		{
			this.ConsumeItem(item.Value);
		}
	}

	/// <summary>
	/// Uses one count of the instance. The gift is applied only after the server confirms the
	/// consume, so a failed consume grants nothing. The catalog item's CustomData must be a JSON
	/// object whose keys pick the action and whose values hold string parameters, for example
	/// {"item":{"id":"resource_wood","amount":"50"}}.
	/// </summary>
	public void ConsumeItem(ItemInstance item)
	{
		ConsumeItemRequest consumeReq = new ConsumeItemRequest()
		{
			ItemInstanceId = item.ItemInstanceId,
			ConsumeCount = 1
		};

		PlayFabClientAPI.ConsumeItem(consumeReq,
		(result) =>
		{
			CatalogItem catalogItem = null;
			catalogItems.TryGetValue(item.ItemId, out catalogItem);
			object value = null;
			if (catalogItem != null)
			{
				Dictionary<string, object> gifts = null;
				try
				{
					gifts = Json.Deserialize(catalogItem.CustomData) as Dictionary<string, object>;
				}
				catch
				{
					// Unparseable CustomData grants nothing, although the item has already been
					// consumed.
					return;
				}

				foreach (var g in gifts)
				{
					Dictionary<string, object> action = g.Value as Dictionary<string, object>;

					switch (g.Key)
					{
						case "iap":
							value = null;
							// Replays a store purchase through ShopManager as if the SKU had been
							// bought.
							action.TryGetValue("sku", out value);
							if (value != null)
							{
								BillingProduct product = BillingManager.instance.GetProductWithSku(value as string);
								if (product != null)
								{
									ShopManager.instance.OnPurchase(true, product);
								}

							}
							break;
						case "item":
							Item item1 = null;

							value = null;
							action.TryGetValue("id", out value);
							if (value != null) item1 = Collection.GetObject<Item>(value as string);
							if (item1 != null)
							{
								value = null;
								action.TryGetValue("amount", out value);
								// The amount is read as a JSON string and parsed as a float.
								float amount = float.Parse(value as string);
								item1.Change(new Change() { current = amount }, ResourceChangeType.Gain, "Playfab Gift");

								// The toast names the consumed inventory item, not the granted
								// resource.
								ToastView.AddToastMessage(string.Format(Localization.Get(210), item.DisplayName), 2.5f);
							}
						break;
						case "unlock":
							Base entity = null;

							value = null;
							action.TryGetValue("id", out value);
							if (value != null) entity = Collection.GetObject(value as string);
							if (entity != null)
							{
								// Unlock and lock act only when the entity's state actually
								// changes.
								if (entity.IsLocked())
								{
									entity.Unlock();
								}
							}
							break;
						case "lock":
							Base entity1 = null;

							value = null;
							action.TryGetValue("id", out value);
							if (value != null) entity1 = Collection.GetObject(value as string);
							if (entity1 != null)
							{
								if (!entity1.IsLocked())
								{
									entity1.Lock();
								}
							}
							break;
						case "bird":
							value = null;
							action.TryGetValue("skill", out value);
							string skill = value as string;
							value = null;
							action.TryGetValue("rarity", out value);
							string rarity = value as string;
							// Skill and rarity names are parsed case-insensitively into their
							// enums to generate the new bird.
							SkillType skillType = (SkillType)System.Enum.Parse(typeof(SkillType), skill, true);
							RarityType rarityType = (RarityType)System.Enum.Parse(typeof(RarityType), rarity, true);
							Bird newBird = GardenHelper.GenerateBird(skillType, rarityType);
							Collection.AddObject(newBird);
							AnalyticsManager.SurvivorUnlock(string.Format("{0}_{1}", rarityType.ToString().ToLower(), skillType.ToString().ToLower()), "playfab");
							Game.PeopleView.Refresh();
							Game.PeopleView.Refresh();
							Game.PeopleView.Group.Select(newBird);
							break;
						case "garden":
					        // Writes a fresh garden save that holds only the level under the
					        // "garden" key. Convert.ToInt32 accepts the JSON number or a numeric
					        // string.
					        GardenSaveGame garden = new GardenSaveGame();
							value = null;
							action.TryGetValue("level", out value);
							int levelId = System.Convert.ToInt32(value);
							garden.levelId = levelId;
							Collection.SaveGardenData("garden", garden.ToJson());
						break;
						case "addMemory":
							// Needs both a target id and a memory id. It appends the memory and
							// creates the list if the target has none.
							string memoryId;
							string targetId;
							action.TryGetValue<string>("target", out targetId);
							if (!string.IsNullOrEmpty(targetId))
							{
								action.TryGetValue<string>("id", out memoryId);
								if (!string.IsNullOrEmpty(memoryId))
								{
									Base target = Collection.GetObject(targetId);
									if (target.Memory == null)
									{
										target.Memory = new List<string>();
									}
									target.Memory.Add(memoryId);
								}
							}
						break;
						case "potions":
							// Parameter num must be a numeric string; any failure is swallowed and
							// grants nothing.
							try
							{
								int count;
								string countText;
								if (action.TryGetValue<string>("num", out countText) && int.TryParse(countText, out count))
								{
									BuffHelper.GeneratePotions(count);
									Game.ForageView.Refresh();
								}
							}
							catch
							{
							}
						break;
						case "pearls":
							try
							{
								int count;
								string countText;
								if (action.TryGetValue<string>("num", out countText) && int.TryParse(countText, out count))
								{
									BuffHelper.GeneratePearls(count);
									Game.ForageView.Refresh();
								}
							}
							catch
							{
							}
						break;
						case "hunt":
							try
							{
								HuntState state = HuntManager.GetState();
								if (state.Data == null)
								{
									// Without hunt data this return leaves the whole callback, so
									// later keys in the same CustomData are not applied.
									return;
								}
								string levelText;
								int level;
								if (action.TryGetValue<string>("level", out levelText) && int.TryParse(levelText, out level))
								{
									state.Data.Level = level;
								}
								string monsterId;
								Dictionary<string, object> monster;
								string killsText;
								int kills;
								// The monster entry is a nested object whose id and amount are
								// kill counts given as a string.
								if (action.TryGetValue<Dictionary<string, object>>("monster", out monster) && monster.TryGetValue<string>("id", out monsterId) && monster.TryGetValue<string>("amount", out killsText) && int.TryParse(killsText, out kills))
								{
									HuntManager.AddMonsterKills(monsterId, kills);
								}
							}
							catch
							{
							}
						break;
						case "pirates":
							try
							{
								Dictionary<string, object> dictionary;
								if (action.TryGetValue<Dictionary<string, object>>("captain", out dictionary))
								{
									CaptainPartData gift = new CaptainPartData();
									gift.previousStory = (dictionary["previousStory"] as string);
									gift.currentStory = (dictionary["currentStory"] as string);
									// Pirate state may not be loaded yet, so UpdatePirates waits
									// for it before applying the gift.
									this.StartCoroutine(this.UpdatePirates("captain", gift));
								}

							}
							catch
							{
							}
						break;
						case "dailyReward":
							try
							{

							}
							catch
							{
							}
						break;
						case "flag":
							try
							{
								Debug.Log("Get string from dict");
								string flagId;
								if (action.TryGetValue<string>("flagId", out flagId))
								{
									this.StartCoroutine(this.UpdatePirates("flag", flagId));
								}
							}
							catch
							{
							}
						break;
						case "essenceView":
							DriftwoodIsland.Data.Collection.World.UseEssence = true;
							DriftwoodIsland.Data.Resource essence = DriftwoodIsland.Data.Collection.GetObject<DriftwoodIsland.Data.Resource>("resource_essence");
							if (essence.IsLocked())
							{
								essence.Unlock();
							}
							Game.ShopView.Refresh();
						break;
						case "fillRes":
							Item res = null;

							value = null;
							action.TryGetValue("id", out value);
							if (value != null)
							{
								string id = value as string;
								List<string> ids = new List<string>();
								// "all" expands to six base resources. Each limited resource gains
								// Max minus Current and ends full. Example: Max 200 and Current
								// 150 gain 50. Unlimited resources are left unchanged.
								if (id == "all")
								{
									ids = new List<string>()
									{
									"resource_food",
									"resource_wood",
									"resource_stone",
									"resource_rope",
									"resource_metal",
									"resource_coal",
									};
								}
								else
								{
									ids = new List<string>() { id };
								}
								foreach (string i in ids)
								{
									res = Collection.GetObject<Item>(i);
									if (res != null && res.Amount != null)
									{
										float amount = res.Amount.Current;
										if (!res.Amount.Unlimited)
										{
											amount = res.Amount.Max - res.Amount.Current;
											res.Change(new Change() { current = amount }, ResourceChangeType.Gain, "Playfab Gift");
										}
									}
								}
							}
							ToastView.AddToastMessage(string.Format(Localization.Get(210), item.DisplayName), 2.5f);
							break;
					    case "gardenReward":
							value = null;
							string garAmount = null;
							string garTypeStr = null;
							int amount1 = -1;
							if (action.TryGetValue("type", out value)
								&& action.TryGetValue<string>("amount", out garAmount)
						 && int.TryParse(garAmount, out amount1))
							{
								// Builds a small gain XML snippet for Gain.Parse. For type X and
								// amount 3, it yields a gardenReward element with type="X" and
								// amount="3". It is built only when the amount parses as an int.
								garTypeStr = string.Format(@"<gain>
                                									<gardenReward type=""{0}"" amount=""{1}"" />
                           									</gain>", value, amount1);
							}

						if (!string.IsNullOrEmpty(garTypeStr))
							{
								Gain.Parse(garTypeStr);
							}
						break;
					    case "story":
							value = null;
							string storyId = null;
							string locId = null;
							List<string> peopleIds = null;
							action.TryGetValue("storyId", out value);
							if (value != null) storyId = value as string;
							value = null;
							action.TryGetValue("locationId", out value);
							if (value != null) locId = value as string;
							value = null;
							action.TryGetValue("peopleIds", out value);
							if (value != null)
							{
								// A JSON array comes back as List<object>. Entries are cast to
								// string, and people that don't resolve are dropped before the
								// story is created.
								peopleIds = (value as List<object>)?.ConvertAll(x => x as string);
							}
							if (peopleIds == null) peopleIds = new List<string>();

						if (!string.IsNullOrEmpty(storyId) && !string.IsNullOrEmpty(locId))
							{
								Location loc = Collection.GetObject<Location>(locId);
								List<Person> people = peopleIds.ConvertAll(Collection.GetObject<Person>)
									.FindAll(x => x != null);
								StoryManager.CreateStory(storyId, loc, people, 1f, true);
							}

						break;
					}
				}
			}
		},
		(error) =>
		{
		});
	}

	/// <summary>
	/// Polls once per frame until PirateManager has state data and an instance, then applies the
	/// captain or flag gift once and ends. Null data ends at once.
	/// </summary>
	IEnumerator UpdatePirates(string typeOfGift, object data = null)
	{
		if (data == null)
		{
			yield break;
		}
		while (true)
		{

			var state = PirateManager.GetState();
			if (state.Data != null && PirateManager.instance != null)
			{
				if (typeOfGift == "captain")
				{
					PirateManager.instance.ForceCaptainData((CaptainPartData)data);
					break;
				}
				if (typeOfGift == "flag")
				{
					PirateManager.instance.ForceFlagReward((string)data);
					break;
				}
			}

			yield return null;
		}
	}

	/// <summary>
	/// Guards run in order: switching, not connected, a request in flight, then CanSave. Each one
	/// returns without sending anything.
	/// </summary>
	public void SaveGame(string data)
	{
		if (this._isSwitching)
		{
			return;
		}

		if (!this.IsConnected)
		{
			Debug.LogWarning("Not Connected.");
			return;
		}

		if (_isBusy)
		{
			Debug.LogWarning("Already saving on Playfab");
			return;
		}

		if (!this.CanSave)
		{
			Debug.LogError("Can't update anymore in this session");
			return;
		}

		_isBusy = true;

		//update current
		currentInfo.current = (currentInfo.current + 1) % MAX_NUM_OF_SAVE_GAMES;
		List<string> savesToRemove = new List<string>();
		savesToRemove.Add(recoverKey);
		// If used exceeds the ring size, the keys saveGame5 up to saveGame(used-1) are removed in
		// the same request.
		if (currentInfo.used > MAX_NUM_OF_SAVE_GAMES)
		{
			for (int i = MAX_NUM_OF_SAVE_GAMES; i < currentInfo.used; i++)
			{
				savesToRemove.Add(saveKey + i);
			}
		}
		// The count of used slots is capped at five.
		currentInfo.used = Mathf.Min(currentInfo.used + 1, MAX_NUM_OF_SAVE_GAMES);
		currentInfo.forceRecovery = false;
		currentInfo.increment = DriftwoodIsland.Data.Collection.SaveLoad.Increment;

		GameDataInfo gameDataInfo = GameDataInfo.Deserialize(data);
		// Oversized game data is not sent, and _isBusy is released so later saves can run.
		if (gameDataInfo.gameData.Length > 285000)
		{
			Debug.LogWarningFormat("Over the limit. Will not save : {0}", gameDataInfo.gameData.Length);
			_isBusy = false;
			return;
		}
		Debug.LogFormat("Size is OK: {0}", gameDataInfo.gameData.Length);
		string key = CurrentSaveKey();
		string gameInfo = GameDataInfo.Serialize(gameDataInfo);
		string info = GameStateInfo.Serialize(currentInfo);

		if (string.IsNullOrEmpty(gameInfo) || string.IsNullOrEmpty(info) || string.IsNullOrEmpty(key) || string.IsNullOrEmpty(infoKey))
		{
			Debug.LogWarningFormat("Something went wrong with preparing data to be sent!", new object[0]);
			_isBusy = false;
			return;
		}

		try
		{
			// The game data and the updated info record are written in one request, so the info's
			// slot pointer matches the stored save.
			UpdateUserDataRequest request = new UpdateUserDataRequest()
			{
				Data = new Dictionary<string, string>()
				{
					{ key, gameInfo },
					{ infoKey, info },
				},
				KeysToRemove = savesToRemove
			};

			PlayFab.PlayFabClientAPI.UpdateUserData(request,
				(result) =>
				{
					// Success goes through onSave to OnSave, which releases _isBusy and stamps
					// lastSave.
					onSave.Invoke(gameDataInfo);
				},
				(error) =>
				{
					_isBusy = false;
				});
		}
		catch (System.Exception)
		{
			_isBusy = false;
		}
	}

	void OnSave(GameDataInfo gameDataInfo)
	{
		_isBusy = false;
		forceSaveGame = false;
		lastSave = Hourglass.ProjectedNow;
		Debug.Log("Game saved on PlayFab");
	}

	/// <summary>
	/// Reads only the slot named by the current info. _isBusy is released in the result even if
	/// that key is absent, and then onLoad is not fired.
	/// </summary>
	public void LoadGame()
	{

		if (!this.IsConnected)
		{
			Debug.LogError("Not Connected.");
			return;
		}

		if (_isBusy)
		{
			Debug.Log("Already loading");
			return;
		}

		_isBusy = true;
		GetUserDataRequest request = new GetUserDataRequest()
		{
			Keys = new List<string>()
			{
				this.CurrentSaveKey(),
			}
		};
		PlayFab.PlayFabClientAPI.GetUserData(request, (result) =>
		{
			_isBusy = false;
			foreach (var record in result.Data)
			{
				if (record.Key == CurrentSaveKey())
				{
					GameDataInfo gameDataInfo = GameDataInfo.Deserialize(record.Value.Value);
					onLoad.Invoke(gameDataInfo);
				}
			}
		}, (error) =>
		{
			_isBusy = false;
		});
	}

	void OnLoad(GameDataInfo gameDataInfo)
	{
		_isBusy = false;
		// The stored string is decoded to bytes and then to GameData; a null result ends here
		// without loading.
		byte[] data = Collection.SaveLoad.Decode(gameDataInfo.gameData);
		GameData game = Collection.SaveLoad.GameDataFromByteArray(data);
		if (game != null)
		{
			StartCoroutine(DelayedLoad(game));
			// _isBusy was released first so this forced save is not blocked. It writes the loaded
			// data into the next slot with forceRecovery cleared, so the reloaded info does not
			// trigger recovery again.
			ForceSaveGame();
			currentInfo.forceRecovery = false;
			SaveGame(gameDataInfo.gameData);
		}
	}

	/// <summary>
	/// Waits until the game is ready and not saving, so a local save can't run during the swap. It
	/// then replaces the game state and makes each manager reload from it.
	/// </summary>
	IEnumerator DelayedLoad(GameData gameData)
	{
		yield return new WaitUntil(() => DriftwoodIsland.Game.IsReady && !Game.IsSaving);
		Collection.IsNewGame = false;
		TempleManager.instance.DeleteSave();
		DataLoader.Instance.Load(gameData);
		DriftwoodIsland.LiveEventManager.instance.ForceLiveEventUpdate();
		PirateManager.instance.ForceReload();
		TempleManager.instance.RestartOnForce();
		Game.Instance.Refresh();
		Resources.UnloadUnusedAssets();
		Game.OnGameChanged.Invoke(true);
		yield return null;
	}

	/// <summary>
	/// Fetches the info record. On success it marks it loaded and fires onInfo, which runs OnInfo.
	/// If the key is missing, nothing fires and currentInfo keeps its defaults.
	/// </summary>
	public void GetInfo()
	{
		if (!IsConnected)
		{
			Debug.LogError("Not Connected.");
			return;
		}

		GetUserDataRequest request = new GetUserDataRequest()
		{
			Keys = new List<string>()
			{
				infoKey,
			}
		};
		PlayFab.PlayFabClientAPI.GetUserData(request, (result) =>
		{
			Debug.Log("Info received");
			foreach (var record in result.Data)
			{
				if (record.Key == infoKey)
				{
					currentInfo = GameStateInfo.Deserialize(record.Value.Value);
					currentInfo.isLoaded = true;
					onInfo.Invoke(currentInfo);
				}
			}
		}, (error) =>
		{
			Debug.LogWarning("Cannot get User Info " + error.ErrorMessage);
		});
	}

	void OnInfo(GameStateInfo info)
	{
		Debug.Log("Playfab.OnInfo(): " + info.current + "," + info.used + "," + info.forceRecovery + ","+ info.isLoaded);
		currentInfo = info;
		// The recovery prompt appears only when the server holds saves and either a link just
		// happened or the local game is new. Its text depends on the login route.
		if (_checkSaveGame || DriftwoodIsland.Data.Collection.IsNewGame)
		{
			if (currentInfo.used > 0 && !currentInfo.forceRecovery)
			{
				_checkSaveGame = false;
				if (_connectededWithFB)
				{
					RecoveryView.instance.descriptionId = RecoveryView.FOUND_FB_GAME;

				}
				else
				{
					RecoveryView.instance.descriptionId = RecoveryView.FOUND_DEVICE_GAME;
				}

				RecoveryView.instance.Show();
			}
		}
		// A flagged info record loads the recover key; that load clears the flag through OnLoad's
		// forced save.
		if (currentInfo.forceRecovery)
		{
			ForceRecovery();
		}
	}

	/// <summary>
	/// Reads the recover record. onForceRecovery passes it on to OnLoad, which both loads it and
	/// saves it into the next slot.
	/// </summary>
	private void ForceRecovery()
	{
		if (!IsConnected)
		{
			Debug.LogError("Not Connected.");
			return;
		}

		GetUserDataRequest request = new GetUserDataRequest()
		{
			Keys = new List<string>()
			{
				recoverKey,
			}
		};
		PlayFab.PlayFabClientAPI.GetUserData(request, (result) =>
		{
			Debug.Log("Info received");
			foreach (var record in result.Data)
			{
				if (record.Key == recoverKey)
				{
					GameDataInfo gameDataInfo = GameDataInfo.Deserialize(record.Value.Value);

					onForceRecovery.Invoke(gameDataInfo);
				}
			}
		}, (error) =>
		{
		});
	}

	void OnForceRecovery(GameDataInfo info)
	{
		OnLoad(info);
	}

	/// <summary>
	/// Example: a current slot of 3 gives "saveGame3".
	/// </summary>
	public string CurrentSaveKey()
	{
		return saveKey + currentInfo.current;
	}

	/// <summary>
	/// Success enforces the server clock. ServiceUnavailable marks the connection offline, and
	/// every error falls back to local UTC time.
	/// </summary>
	public void GetTime()
	{
	    if (!Hourglass.CanCheck)
	    {
            Hourglass.EnforceServerTime(false, System.DateTime.UtcNow);
            return;
        }
		if (!this.IsConnected)
		{
			Debug.LogError("Not Connected");
			return;
		}
		if (!this.IsLoggedIn)
		{
			Debug.LogError("Not logged in");
			return;
		}

		GetTimeRequest request = new GetTimeRequest();
		PlayFabClientAPI.GetTime(request,
				(result) =>
				{
					Hourglass.SetInternetSpeed(false);
					Hourglass.EnforceServerTime(true, result.Time);
				},
				(error) =>
				{
					if (error.Error == PlayFabErrorCode.ServiceUnavailable)
					{
						//offline!
						Hourglass.SetInternetSpeed(true);
					}

			        Hourglass.EnforceServerTime(false, System.DateTime.UtcNow);
				}
			 );
	}

	#endregion

	/// <summary>
	/// Holds default values until GetInfo replaces it. SaveGame updates it and writes it alongside
	/// each save.
	/// </summary>
	GameStateInfo currentInfo = new GameStateInfo();

	public PlayfabGameDataInfoEvent onSave = new PlayfabGameDataInfoEvent();

	public PlayfabGameDataInfoEvent onLoad = new PlayfabGameDataInfoEvent();

	public PlayfabGameDataInfoEvent onForceRecovery = new PlayfabGameDataInfoEvent();

	public PlayfabPlayerInfoEvent onInfo = new PlayfabPlayerInfoEvent();

	public PlayfabServerTimeEvent onServerTime = new PlayfabServerTimeEvent();

	private GameDataInfo gameData;

	private bool _lock;
}
