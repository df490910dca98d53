using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace DriftwoodIsland.Data
{
    /// <summary>
    /// The price and the reward that a shop item or a story choice carries: the itemModifiers of
    /// its cost child are the price (Modifiers), its gain child holds gain commands that are run
    /// with the origin once the price is paid. An sku (attribute or child) marks a real-money item.
    /// </summary>
    public class CostGain
    {
        public List<Modifier> Modifiers = new List<Modifier>();
        public string gainId;
        public float gainValue;
        public string sku;
        public ShopItem ShopItem;

        // set by ShopManager.CanPay
        public bool canPay;
        public bool canBuy;

        protected XmlNode gain;
        protected Base origin;

        public CostGain(XmlNode node, Base origin)
        {
            this.origin = origin;
            if (node == null)
            {
                return;
            }

            sku = Attribute(node, "sku");
            foreach (XmlNode child in node.ChildNodes)
            {
                switch (child.Name)
                {
                    case "cost":
                        foreach (XmlNode modifier in child.ChildNodes)
                        {
                            if (modifier.Name == "itemModifier")
                            {
                                Modifiers.Add(CreateItemModifier(modifier));
                            }
                        }
                        break;
                    case "gain":
                        gain = child;
                        gainId = Attribute(child, "id");
                        float.TryParse(Attribute(child, "value"), NumberStyles.Float, CultureInfo.InvariantCulture, out gainValue);
                        var first = child.SelectSingleNode("itemModifier");
                        if (first != null && gainId == null)
                        {
                            gainId = Attribute(first, "id");
                            gainValue = CreateItemModifier(first).Current;
                        }
                        break;
                    case "sku":
                        sku = child.InnerText.Trim();
                        break;
                }
            }
        }

        public bool HasCost { get { return Modifiers.Count > 0; } }

        public bool HasGain { get { return gain != null && gain.HasChildNodes; } }

        /// <summary>
        /// Forgets the price and the reward, once they are paid and given.
        /// </summary>
        public void Clear()
        {
            Modifiers.Clear();
            gain = null;
        }

        /// <summary>
        /// Runs the gain commands with the origin as Commands.Origin.
        /// </summary>
        public void ApplyGain()
        {
            if (!HasGain)
            {
                return;
            }

            var temp = Commands.Origin;
            Commands.Origin = origin;
            try
            {
                Gain.Parse(gain.OuterXml);
            }
            finally
            {
                Commands.Origin = temp;
            }
        }

        protected static string Attribute(XmlNode node, string name)
        {
            var attribute = node.Attributes == null ? null : node.Attributes[name];
            return attribute == null ? null : attribute.Value;
        }

        protected static ItemModifier CreateItemModifier(XmlNode node)
        {
            var modifier = new ItemModifier();
            modifier.Item = Collection.GetObject<Item>(Attribute(node, "id"));
            modifier.Current = Number(node, "current");
            modifier.Max = Number(node, "max");
            modifier.Min = Number(node, "min");
            if (modifier.Item != null && modifier.Item.Amount != null) modifier.Current += Number(node, "percentMax") * modifier.Item.Amount.Max;
            return modifier;
        }

        private static float Number(XmlNode node, string name)
        {
            float value;
            float.TryParse(Attribute(node, name), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }
    }
}
