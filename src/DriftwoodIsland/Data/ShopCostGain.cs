using System.Xml;

namespace DriftwoodIsland.Data
{
    /// <summary>
    /// The cost and gain of a shop item, read from its content, with its first cost and its first
    /// gained item at hand.
    /// </summary>
    public class ShopCostGain : CostGain
    {
        public ItemModifier GainItemModifier;

        public ShopCostGain(ShopItem shopItem, Base origin) : base(Node(shopItem), origin)
        {
            ShopItem = shopItem;
            var first = gain == null ? null : gain.SelectSingleNode("itemModifier");
            if (first != null)
            {
                GainItemModifier = CreateItemModifier(first);
            }
        }

        /// <summary>
        /// The first item the shop item costs; setting it replaces that price.
        /// </summary>
        public ItemModifier CostItemModifier
        {
            get { return Modifiers.Find(x => x is ItemModifier) as ItemModifier; }
            set
            {
                var index = Modifiers.FindIndex(x => x is ItemModifier);
                if (index >= 0)
                {
                    Modifiers.RemoveAt(index);
                }
                if (value != null)
                {
                    Modifiers.Insert(index < 0 ? 0 : index, value);
                }
            }
        }

        private static XmlNode Node(ShopItem shopItem)
        {
            if (shopItem == null || string.IsNullOrEmpty(shopItem.Content))
            {
                return null;
            }
            return Collection.Factory.CreateXmlDocument(shopItem.Content).FirstChild;
        }
    }
}
