using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

namespace DriftwoodIsland
{
    /// <summary>
    /// One shop item in the shop: its price and gain (CostGain), refreshed from the model, and a
    /// hook for the moment it has been bought (HandleCostGain).
    /// </summary>
    public abstract class ShopItemView : BasicView
    {
        protected ShopCostGain costGain;

        public ShopCostGain CostGain { get { return costGain; } }

        // off while a purchase is under way
        public bool EnableBuying { get; set; }

        public abstract ShopItem Item { get; set; }

        public override void Init()
        {
            base.Init();
            EnableBuying = true;
            ShopManager.instance.onCostGain.RemoveListener(OnCostGain);
            ShopManager.instance.onCostGain.AddListener(OnCostGain);
        }

        public override void Clear()
        {
            ShopManager.instance.onCostGain.RemoveListener(OnCostGain);
            base.Clear();
        }

        private void OnCostGain(CostGain paid)
        {
            if (paid != null && Item != null && paid.ShopItem == Item)
            {
                HandleCostGain(paid);
            }
        }

        protected virtual void HandleCostGain(CostGain costGain)
        {
            EnableBuying = true;
        }
    }

    public class ShopItemView<T> : ShopItemView where T : ShopItem
    {
        public T model;

        public override ShopItem Item
        {
            get { return model; }
            set { model = value as T; }
        }

        public override void Refresh()
        {
            base.Refresh();
            if (model != null)
            {
                costGain = ShopManager.instance.Get(model);
            }
        }
    }
}
