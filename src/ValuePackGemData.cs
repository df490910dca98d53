/*
 * Offers a daily choice of three gem products, one of them discounted, taken from three fixed
 * triples. Setting Data records a one-day window and calls GenerateWithSeed with the timestamp.
 * That method picks a triple as seed modulo 3 and stores it as JSON under currentGemPack. SkuList,
 * PackItems and GetPrice(GemPackItemData) work per product from GemItems, while Sku and Price
 * return null for the pack as a whole. Buying any product pays it out through ShopManager and
 * marks the pack bought.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;


[Serializable]
public class ValuePackGemData : ValuePackData 
{
    /// <summary>
    /// Each triple is regular, discounted, regular, and the upper regular product of one triple is
    /// reused as the lower one of the next.
    /// </summary>
    private readonly List<List<GemPackItemData>> m_Packs = new List<List<GemPackItemData>>
    {
        new List<GemPackItemData>
        {
            // pack 1, 2
            new GemPackItemData { isDiscounted = false, sku = "gems.third" },
            new GemPackItemData { isDiscounted = true, sku = "gems.disc.05" },
            new GemPackItemData { isDiscounted = false, sku = "gems.fourth" }
        },
        new List<GemPackItemData>
        {
            // pack 2 ,3
            new GemPackItemData { isDiscounted = false, sku = "gems.fourth" },
            new GemPackItemData { isDiscounted = true, sku = "gems.disc.10" },
            new GemPackItemData { isDiscounted = false, sku = "gems.fifth" }
        },
        new List<GemPackItemData>
        {
            // pack 4, 5
            new GemPackItemData { isDiscounted = false, sku = "gems.fifth" },
            new GemPackItemData { isDiscounted = true, sku = "gems.disc.20" },
            new GemPackItemData { isDiscounted = false, sku = "gems.sixth" }
        }
    };

    private GemPackData _currentGemPack = new GemPackData();

	#region serialized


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

    public override string Sku
    {
        get { return null; }
    }


	public override System.Collections.Generic.List<string> SkuList
	{
		get
		{
			return GemItems.ConvertAll<string>(x => x.sku);
		}
	}

    public override string Price
    {
		get { return null; }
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
	/// Falls back to an empty pack when nothing is stored, and also assigns the result to the
	/// field.
	/// </summary>
	private GemPackData LoadCurrent()
	{
		_currentGemPack = new GemPackData();

		var json = string.Empty;
		if (Collection.TryGetString("currentGemPack", out json))
		{
			_currentGemPack = JsonUtility.FromJson<GemPackData>(json);
		}
        else
        {
            _currentGemPack = new GemPackData();
        }
		return _currentGemPack;
	}

	private void SaveCurrent(GemPackData data)
	{
		var json = JsonUtility.ToJson(data);
		if(null != json)
		{
			Collection.TrySetString("currentGemPack", json);
		}
	}

    /// <summary>
    /// Does no sku check: ShopManager pays out whichever product was bought, and the whole pack
    /// then counts as bought.
    /// </summary>
    public override void OnPurchase(string sku)
    {
        ShopManager.instance.PayWithShopItems(sku);
        Debug.Log("this value pack is bought");

        settings.isBought = true;
        settings.isDiscounted = false;
        Save();

		AudioController.Play("reward_collect");
    }

	public void GenerateWithSeed(int seed)
	{
		_currentGemPack = LoadCurrent();
		// The same positive seed keeps the stored triple, and a new one clears the bought flag;
		// seed 0 always regenerates.
		if(seed > 0 && _currentGemPack.seed == seed)
		{
			return;
		}
		else if(seed > 0 && _currentGemPack.seed != seed)
		{
			settings.isBought = false;
		}

		//Save data as false
		settings.isDiscounted = false;
		settings.WriteSettings();

		this._currentGemPack.seed = seed;
        // For example, seed 1700000000 leaves remainder 2 and selects the third triple.
        this._currentGemPack.index = seed % 3;

		SaveCurrent(_currentGemPack);
	}


    public List<GemPackItemData> GemItems
    {
        get 
        {
            // Clamped because C# gives a negative remainder for a negative seed.
            int index = Mathf.Clamp(_currentGemPack.index, 0, 2);
            return m_Packs[index];
        }
    }

    /// <summary>
    /// Price of a single product in the triple, looked up by its sku.
    /// </summary>
    public string GetPrice(GemPackItemData data)
    {
        return GetPrice(data.sku);
    }

	#region implemented abstract members of ValuePackData

	/// <summary>
	/// One entry per product in the triple, titled by the item it gains and showing that gain
	/// rounded to a whole number.
	/// </summary>
	public override List<PackItemData> PackItems
	{
		get
		{
			var packItemDatas = new List<PackItemData>();

			foreach (var item in GemItems)
			{
                var shopItem = DriftwoodIsland.Logic.ShopManager.instance.GetBySku(item.sku);
                var cost = DriftwoodIsland.Logic.ShopManager.instance.Get(shopItem);
				var gemsData = new PackItemData
				{
				    title = Localization.Get(cost.GainItemModifier.Item.DescriptionInfo.TitleId),
                    description = Mathf.RoundToInt(cost.GainItemModifier.Current).ToString(),
                    iconId = GetIcon(shopItem)
				};
				packItemDatas.Add(gemsData);
			}

			return packItemDatas;
		}
	}
	#endregion

    /// <summary>
    /// Icon per shop item id; the discounted items reuse the bucket, box and chest icons, and
    /// unknown ids give null.
    /// </summary>
    private string GetIcon(DriftwoodIsland.Data.ShopItem item)
    {
        switch(item.Id)
        {
            case "gem_shop_item_1":
                return "gems_handful";
            case "gem_shop_item_2":
                return "gems_bag";
            case "gem_shop_item_3":
                return "gems_sack";
            case "gem_shop_item_4":
                return "gems_bucket";
            case "gem_shop_item_5":
                return "gems_box";
            case "gem_shop_item_6":
                return "gems_chest";
            case "gem_shop_item_7":
                return "gems_safe";
            case "gem_shop_item_disc_05":
                return "gems_bucket";
            case "gem_shop_item_disc_10":
                return "gems_box";
            case "gem_shop_item_disc_20":
                return "gems_chest";
        } 
        return null;
    }

    public override bool IsBought
    {
        get
        {
			return base.IsBought;
        }
    }


}
