/*
 * Runs a daily offer whose contents are generated from a seed and stored as JSON under
 * currentDailyPack. Setting Data records a one-day window and calls GenerateWithSeed with the
 * data's timestamp. Generation loads the stored pack, keeps it or rolls a new one, and splits a
 * gem budget into two resources, an optional pearl or heal item, and leftover gems. Sku, Price,
 * PackItems and OnPurchase all read that stored pack. Outside endless mode, each purchase moves
 * the next pack one size up until the big one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

[Serializable]
public class ValuePackDailyData : ValuePackData 
{
	/// <summary>
	/// Gem budgets per pack size, where index 0 is small, 1 is medium and 2 is big.
	/// </summary>
	private const int GEM_VALUE_1 = 1900;
	private const int GEM_VALUE_2 = 6000;
	private const int GEM_VALUE_3 = 12500;

	/// <summary>
	/// Gem worth of one potion and one pearl, used to turn the item share of the budget into a
	/// whole count.
	/// </summary>
	private const int POTION_VALUE = 100;
	private const int PEARL_VALUE = 200;
	private int selectedGemValue;

	/// <summary>
	/// Current pack as loaded or generated; Sku, PackItems, IsBought and OnPurchase all read it.
	/// </summary>
	private DailyPackData _currentPackData;

	#region serialized
	/// <summary>
	/// When set, the pack size is drawn at random and each new seed reopens the offer; otherwise
	/// sizes climb after purchases.
	/// </summary>
	[SerializeField]
	private bool _endless;
	#endregion

	#region Channel integration

	public bool IsEndless
	{
		get { return _endless; }
	}

	public override string BundleTitle
	{
		get { return Localization.Get(737); }
	}

	/// <summary>
	/// Maps packType to a suffix, e.g. type 1 gives storeSKU.medium; any unknown type falls back to
	/// small.
	/// </summary>
	public override string Sku
	{
		get 
		{
			string description = "small";
			switch(_currentPackData.packType)
			{
				case 0:
					description = "small";
					break;
				case 1:
					description = "medium";
					break;
				case 2:
					description = "big";
					break;
				default:
					description = "small";
					break;
			}
			string sku = string.Format("{0}.{1}", storeSKU, description);
			return sku;
		}

		
	}

	/// <summary>
	/// Lists all three product ids, whatever the current pack size is.
	/// </summary>
	public override System.Collections.Generic.List<string> SkuList
	{
		get
		{
			return new System.Collections.Generic.List<string>() 
			{
				string.Format("{0}.{1}", storeSKU, "small"),
				string.Format("{0}.{1}", storeSKU, "medium"),
				string.Format("{0}.{1}", storeSKU, "big"),
			};
		}
	}


	public override string Price
	{
		get { return GetPrice(Sku); }
	}

	public DailyRewardData Data
	{
		set
		{
			this._data = value;
            if (_data == null)
            {
                return;
            }
			// The start timestamp is floored to whole seconds, and the offer ends exactly one day
			// later.
			settings.start = Hourglass.ConvertFromUnixTimestamp(System.Math.Floor(_data.start));
			settings.end = settings.start.AddDays(1);

			settings.WriteSettings();

			GenerateWithSeed(_data.timestamp);
		}
		get { return _data; }
	}

	private DailyRewardData _data;
	#endregion
	
	/// <summary>
	/// Starts from an empty pack when nothing is stored, and also assigns the result to the field.
	/// </summary>
	private DailyPackData LoadCurrent()
	{
		_currentPackData = new DailyPackData();

		var json = string.Empty;
		if (Collection.TryGetString("currentDailyPack", out json))
		{
			_currentPackData = JsonUtility.FromJson<DailyPackData>(json);
		}
		return _currentPackData;
	}

	private void SaveCurrent(DailyPackData data)
	{
		var json = JsonUtility.ToJson(data);
		if(null != json)
		{
			Collection.TrySetString("currentDailyPack", json);
		}
	}

	/// <summary>
	/// Grants the current pack without checking sku. The localized template is split on a comma
	/// into a lead-in (splits[0]) and a joining word (splits[1]) placed next to the last resource.
	/// </summary>
	public override void OnPurchase(string sku)
	{
		string toastMessageTemplate = Localization.Get(743);
		string[] splits = toastMessageTemplate.Split(',');

		string toastMessage = splits[0] + " ";
		// Type 1 adds pearls and type 2 heal potions; type 0 adds no item and no item text.
		if(_currentPackData.itemType > 0)
		{
			switch(_currentPackData.itemType)
			{
				case 1:
					BuffHelper.GeneratePearls(_currentPackData.itemAmount);
					toastMessage += _currentPackData.itemAmount.ToString() + " "  + Localization.Get(744);
				break;
				case 2:
					BuffHelper.GenerateHeal(_currentPackData.itemAmount);
					toastMessage += _currentPackData.itemAmount.ToString() + " "  + Localization.Get(745);
				break;
			}
		}

        ItemModifier change = new ItemModifier { Item = Collection.GetObject<Resource>("resource_gem"), Current = _currentPackData.gemAmount };
		change.Item.Change(change.Add(), ResourceChangeType.Buy, "OfferView", "DailyPack");

		ItemModifier change2 = new ItemModifier { Item = Collection.GetObject<Resource>(_currentPackData.resourceOneId), Current = _currentPackData.resourceOneAmount };
		change2.Item.Change(change2.Add(), ResourceChangeType.Buy, "OfferView", "DailyPack");

		ItemModifier change3 = new ItemModifier { Item = Collection.GetObject<Resource>(_currentPackData.resourceTwoId), Current = _currentPackData.resourceTwoAmount };
		change3.Item.Change(change3.Add(), ResourceChangeType.Buy, "OfferView", "DailyPack");

        Game.ForageView.Refresh();
        Game.ResourcesView.Refresh();

		// GenerateWithSeed later reads this isBought flag to step the pack up a size.
		settings.isBought = true;
		settings.isDiscounted = true;
		Save();

		var commaText = ", ";

		// Chinese uses a full-width comma between reward parts.
		switch (Localization.currentCode)
		{
			case "zh":
				commaText = "，";
				break;
		}

		// When no item text comes before it, the gem part opens with a space instead of a comma.
		if(_currentPackData.itemType == 0)
		{
			toastMessage += string.Format(" +{0}<sprite name={1}>", DisplayUtil.Format(change.Current, 1), change.Item.IconInfo.IconId);
		}
		else 
		{
			toastMessage += string.Format(commaText + "+{0}<sprite name={1}>", DisplayUtil.Format(change.Current, 1), change.Item.IconInfo.IconId);
		}
		toastMessage += string.Format(commaText + "+{0}<sprite name={1}>", DisplayUtil.Format(change2.Current, 1), change2.Item.IconInfo.IconId);
		// Korean places the joining word after the last amount instead of before it.
		if(Localization.currentCode != "ko")
		{
			toastMessage += string.Format(" {0} +{1}<sprite name={2}>", splits[1], DisplayUtil.Format(change3.Current, 1), change3.Item.IconInfo.IconId);
		}
		else
		{
			toastMessage += string.Format(", +{1}<sprite name={2}> {0}", splits[1], DisplayUtil.Format(change3.Current, 1), change3.Item.IconInfo.IconId);
		}

		ToastView.AddToastMessage(toastMessage, 2.5f);

        AudioController.Play("reward_collect");
	}

	/// <summary>
	/// Random draws happen in a fixed order: size (endless only), item type, first resource, second
	/// resource. Changing that order changes every pack produced from a given seed.
	/// </summary>
	public void GenerateWithSeed(int seed)
	{
		_currentPackData = LoadCurrent();

		int type = 0;
		if(!_endless)
		{
			// A positive, unchanged seed with an unbought pack keeps the stored pack; seed 0
			// always regenerates.
			if(seed > 0 && _currentPackData.seed == seed && !settings.isBought)
			{
				return;
			}

			// IsBought is true only at the big size here, so a bought big pack is left as it is.
			if(IsBought)
				return;
			
			type = _currentPackData.packType;

			// After a purchase the size steps up once, e.g. a bought small pack gives medium, and
			// the bought flag is cleared for the new pack.
			if(settings.isBought && _currentPackData.packType < 2)
			{
				type++;
				settings.isBought = false;
			}
		}
		else
		{
			// Endless mode keeps the pack for the same seed and reopens it for any new positive
			// seed.
			if(seed > 0 && _currentPackData.seed == seed)
			{
				return;
			}
			else if(seed > 0 && _currentPackData.seed != seed)
			{
				settings.isBought = false;
			}
		}

		settings.isDiscounted = true;
		settings.WriteSettings();

		// generate some data from seed
		this._currentPackData.seed = seed;
        System.Random rand = new System.Random(_currentPackData.seed + 1000 * _currentPackData.packType);

		if(_endless)
		{
			type = rand.Next(0, 3); 
		}

		_currentPackData.packType = type;

		switch(_currentPackData.packType)
		{
			case 0:
				selectedGemValue = GEM_VALUE_1;
				break;
			case 1:
				selectedGemValue = GEM_VALUE_2; 
				break;
			case 2:
				selectedGemValue = GEM_VALUE_3; 
				break;
			default:
				selectedGemValue = GEM_VALUE_1; 
				break;
		}

		// type 1 : pearl, 2 : heal
		_currentPackData.itemType = rand.Next (1, 3);

		// The random item type stands only when both pearls and heal are enabled. If only one kind
		// is enabled, that kind is forced; if neither is, the type is 0 and there is no item.
		if(Collection.World.UsePearls && Collection.World.UseHeal)
		{
			// keep itemtype
		}
		else if(Collection.World.UsePearls)
		{
			_currentPackData.itemType = 1;
		}
		else if(Collection.World.UseHeal)
		{
			_currentPackData.itemType = 2;
		}
		else
		{
			_currentPackData.itemType = 0;
		}


		/*
		 * Resources
		 */
		List<string> resources = new List<string>
		{
			"resource_food",
			"resource_wood",
			"resource_rope",
			"resource_stone",
			"resource_metal",
			"resource_coal"
		}; 

		// Keeps unlocked resources plus food and wood, which pass even while locked, so there are
		// at least two candidates whenever those two exist.
		resources = resources.FindAll(
			x =>
			{
				var resource = Collection.GetObject<Resource>(x);
				return resource != null && (!resource.IsLocked() || resource.Id == "resource_food" || resource.Id == "resource_wood");
			}
		);

		int randResourceIndex = 0;
		randResourceIndex = rand.Next(0, resources.Count);

		// Removing the first pick makes the second resource differ from it.
		_currentPackData.resourceOneId = resources[randResourceIndex];
		resources.RemoveAt(randResourceIndex);

		randResourceIndex = rand.Next(0, resources.Count);

		_currentPackData.resourceTwoId = resources[randResourceIndex];
		resources.Clear();
		// =========
		ItemModifier change1 = new ItemModifier { Item = Collection.GetObject<Resource>(_currentPackData.resourceOneId), Current = 0 };
		ItemModifier change2 = new ItemModifier { Item = Collection.GetObject<Resource>(_currentPackData.resourceTwoId), Current = 0 };

		int total = selectedGemValue;

        Debug.LogFormat("total gems: {0}", total);
        // Each resource is priced at half its maximum amount, converted to a positive whole gem
        // cost.
        int change1Cost = Mathf.FloorToInt(Mathf.Abs(ShopManager.instance.CalculateCost(change1.Item.Amount.Max/2f, change1.Item as Resource).Current));
        int change2Cost = Mathf.FloorToInt(Mathf.Abs(ShopManager.instance.CalculateCost(change2.Item.Amount.Max/2f, change2.Item as Resource).Current));

        Debug.LogFormat("estimated gem cost to fill resource1 {0}", change1Cost);
        Debug.LogFormat("estimated gem cost to fill resource2 {0}", change2Cost);
        // Example for medium (6000): costs of 1000 and 1500 leave 3500, which is more than half,
        // so 3500 stays as gems. Costs of 2000 and 2000 would leave only 2000, so the else branch
        // caps resource spending at 3000 and leaves 3000 gems.
        if(total - change1Cost - change2Cost > selectedGemValue * 0.5f)
		{
			total = total - change1Cost - change2Cost;
		}
		else
		{
			// spend 50 percent of selectedGemValue
			int halfSelectedGemValue = (selectedGemValue * 5 /10);
			total = total - halfSelectedGemValue;

			// Splits half the budget between the two resources in proportion to their costs, e.g.
			// 2000 and 2000 out of 3000 give 1500 each; integer division rounds down.
			int change1CostFinal = change1Cost * halfSelectedGemValue / (change1Cost + change2Cost);
			int change2CostFinal = change2Cost * halfSelectedGemValue / (change1Cost + change2Cost);

			change1Cost = change1CostFinal;
			change2Cost = change2CostFinal;
		}

		if(_currentPackData.itemType > 0)
		{
            // A quarter of the budget goes to the item, rounded down to whole units. For 6000 that
            // is 1500: 7 pearls costing 1400, or 15 potions costing 1500, and only that rounded
            // cost leaves the gem total.
            int change3Cost = selectedGemValue * 5/20;

            int value = 0;
            if (_currentPackData.itemType == 1)
            {
                value = change3Cost / PEARL_VALUE;
                change3Cost =value * PEARL_VALUE;
                _currentPackData.itemAmount = value;
            } 
            else if (_currentPackData.itemType == 2)
            {
                value = change3Cost / POTION_VALUE;
                change3Cost = value *POTION_VALUE;
                _currentPackData.itemAmount = value;
            }
			total = total - change3Cost;
		}

		// calculate gains from gem cost
        change1 = ShopManager.instance.CalculateGain(change1Cost, change1.Item as Resource); 
        change2 = ShopManager.instance.CalculateGain(change2Cost, change2.Item as Resource); 

		// set resource amounts
		_currentPackData.gemAmount = total;
		_currentPackData.resourceOneAmount = (int)change1.Current;
		_currentPackData.resourceTwoAmount = (int)change2.Current;
             
		SaveCurrent(_currentPackData);

        // AutoSave since the game data changes in a silent way
        Game.Instance.ScheduleAutoSave();
	}

	private void CheckAmount(int amount = 100, string resId = "resource_food")
	{
		var resource = Collection.GetObject<Resource>(resId);

		var value = amount;
		var gain = ShopManager.instance.CalculateGain(amount, resource);

        int gainCost = (int)Mathf.Abs(gain.Current);

		var cost = ShopManager.instance.CalculateCost(gainCost, resource);

        int costValue = (int)Mathf.Abs(cost.Current);
	}

	#region implemented abstract members of ValuePackData
	/// <summary>
	/// Lists the first resource, the second resource, the item when it has a positive amount, and
	/// then gems, building a new list on each read.
	/// </summary>
	public override List<PackItemData> PackItems
	{
		get
		{
			var packItemDatas = new List<PackItemData>();

			var resourceOne = Collection.GetObject<Resource>(_currentPackData.resourceOneId);
			packItemDatas.Add(
				new PackItemData()
				{
				    title = Localization.Get(resourceOne.DescriptionInfo.TitleId),
                    description = DisplayUtil.Format(_currentPackData.resourceOneAmount, 1),
					iconId = GetIcon(resourceOne.Id)
				}
			);

			var resourceTwo = Collection.GetObject<Resource>(_currentPackData.resourceTwoId);
			packItemDatas.Add(
				new PackItemData()
				{
				    title = Localization.Get(resourceTwo.DescriptionInfo.TitleId),
                    description = DisplayUtil.Format(_currentPackData.resourceTwoAmount, 1),
					iconId = GetIcon(resourceTwo.Id)
				}
			);

			if(_currentPackData.itemType > 0 && _currentPackData.itemAmount > 0)
			{
				if(_currentPackData.itemType == 1)
				{
					packItemDatas.Add(
						new PackItemData()
						{
							title =  Localization.Get(676),
							description = _currentPackData.itemAmount == 0 ? null : _currentPackData.itemAmount.ToString(),
							iconId = "consumables_buffbeadyellow"
						}
					);
				}
				else if(_currentPackData.itemType == 2)
				{
					packItemDatas.Add(
						new PackItemData()
						{
							title =  Localization.Get(154),
							description = _currentPackData.itemAmount == 0 ? null : _currentPackData.itemAmount.ToString(),
							iconId = "consumables_potion_red"
						}
					);
				}
			}

			var resourceGem = Collection.GetObject<Resource>("resource_gem");
			packItemDatas.Add(
				new PackItemData()
				{
				    title = Localization.Get(resourceGem.DescriptionInfo.TitleId),
                    description = DisplayUtil.Format(_currentPackData.gemAmount, 1),
					iconId = GetIcon(resourceGem.Id)
				}
			);

			return packItemDatas;
		}
	}
	#endregion

	/// <summary>
	/// Store icon per resource id; any other id gives null.
	/// </summary>
	private string GetIcon(string resourceId)
	{
		switch(resourceId)
		{
			case "resource_food":
				return "store_food";
			case "resource_wood":
				return "store_wood";
			case "resource_stone":
				return "store_stone";
			case "resource_rope":
				return "store_rope";
			case "resource_metal":
				return "store_metal";
			case "resource_coal":
				return "store_coal";
			case "resource_gem":
				return "gems_box";
		} 
		return null;
	}

	/// <summary>
	/// Outside endless mode, small and medium packs never count as bought, which keeps the offer
	/// open for the next size up; only the big pack defers to the base flag.
	/// </summary>
	public override bool IsBought
	{
		get
		{
			if(!_endless)
			{
				if(_currentPackData.packType < 2)
				{
					return false;
				}
				return base.IsBought;
			}
			return base.IsBought;
		}
	}
}
