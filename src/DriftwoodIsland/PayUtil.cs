/*
 * Prices purchases. Resource amounts become gem costs along a piecewise-linear curve and back
 * again, rush costs use a tiered per-unit rate, and PriceTags turns modifiers into display tags.
 * PurchaseQueue expands a cost the player cannot cover into the purchases needed to cover it,
 * deepest first, which the queue overloads of CanPay and TryToPay then check and pay front to
 * back.
 */
using System.Collections.Generic;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using UnityEngine;
using PriceTag = DriftwoodIsland.Logic.ShopManager.PriceTag;

namespace DriftwoodIsland
{
    public static class PayUtil
    {
        // lazy lookup table for resources to gems conversion value
        // make sure only one is set to 1, look at balancing sheet if unsure what you are doing
        private static Dictionary<string, float> resourceFactors = new Dictionary<string, float>
        {
            {"resource_food", 1f},
            {"resource_wood", 0.9f},
            {"resource_rope", 0.8f},
            {"resource_stone", 0.5f},
            {"resource_metal", 0.3f},
            {"resource_coal", 0.2f},
        };

        // Some magic to determine what gem-count you need to pay for
        // This makes quite steady progress in buying in the beginning
        // But in the end the price rises faster than the resources needed to buy
        private static List<float> gemRange = new List<float>
        {
            0,
            25,
            100,
            125,
            250,
            600,
            1950,
        };

        /// <summary>
        /// Paired index by index with gemRange: each resource amount matches the gem count at the
        /// same index, so both lists must keep the same length.
        /// </summary>
        private static List<float> resourceRange = new List<float>
        {
            0,
            100,
            400,
            1000,
            4000,
            20000,
            130000,
        };

        public static List<PriceTag> PriceTags(CostGain costGain)
        {
            return PriceTags(costGain.Modifiers);
        }

        public static List<PriceTag> PriceTags(List<Modifier> modifiers)
        {
            // One tag per modifier in input order, except that key items are left out.
            var rewardPrices = new List<PriceTag>();

            foreach (var modifier in modifiers)
            {
                var rewardPrice = new PriceTag();
                rewardPrice.mod = modifier;

                var itemModifier = modifier as ItemModifier;
                if (itemModifier is ItemModifier && itemModifier.Item is Key)
                {
                    continue;
                }

                if (itemModifier is ItemModifier)
                {
                    rewardPrice.icon = Collection.GetIcon(itemModifier.Item);
                }

                var energyModifier = modifier as EnergyModifier;
                if (energyModifier is EnergyModifier)
                {
                    rewardPrice.icon = Collection.GetIcon("enT");
                }

                var skillModifier = modifier as SkillModifier;
                if (skillModifier is SkillModifier)
                {
                    switch (skillModifier.Type)
                    {
                        case SkillType.Explore:
                        {
                            rewardPrice.icon = Collection.GetIcon("exT");
                            break;
                        }
                        case SkillType.Forage:
                        {
                            rewardPrice.icon = Collection.GetIcon("frT");
                            break;
                        }
                        case SkillType.Build:
                        {
                            rewardPrice.icon = Collection.GetIcon("buT");
                            break;
                        }
                        case SkillType.Fight:
                        {
                            rewardPrice.icon = Collection.GetIcon("fiT");
                            break;
                        }
                        default:
                            break;
                    }
                }

                // Shows Current when non-zero, else Max; when both are about zero, value and text
                // keep the PriceTag defaults.
                if (!Mathf.Approximately(modifier.Current, 0f))
                {
                    rewardPrice.value = modifier.Current;
                    rewardPrice.text = modifier.Current+"";
                }
                else if (!Mathf.Approximately(modifier.Max, 0f))
                {
                    rewardPrice.value = modifier.Max;
                    rewardPrice.text = modifier.Max+"";
                }

                rewardPrices.Add(rewardPrice);
            }

            return rewardPrices;
        }


        /// <summary>
        /// Charges per unit in tiers: 0.1 each beyond 60, 0.25 each between 1 and 60, and 1 for the
        /// final unit, with scale applied before rounding up. E.g. duration 100, scale 1: 4 + 14.75
        /// + 1 = 19.75, so 20. Zero or negative durations cost 0.
        /// </summary>
        public static float RushCost(float duration, float scale)
        {
            var gems = 0f;

            if (duration > 60f)
            {
                gems = gems + 0.1f * (duration - 60f);
                duration = 60f;
            }

            if (1f < duration && duration <= 60f)
            {
                gems = gems + 0.25f * (duration - 1f);
                duration = 1f;
            }
            if (0 < duration && duration <= 1f)
            {
                gems = gems + 1f * duration;
                duration = 0;
            }

            gems *= scale;

            gems = Mathf.Ceil(gems);

            return gems;
        }

        // pretty much triangle sum
        private static float RushCostDiminishingReturns(float val, float scale)
        {
            // Mirrors negative inputs so the curve is odd around zero.
            if (val < 0f)
            {
                return -RushCostDiminishingReturns(-val, scale);
            }

            // Solves n(n+1)/2 = val/scale for n, then rescales; e.g. val 6, scale 1 gives
            // (sqrt(49) - 1) / 2 = 3.
            var scaledValue = val / scale;
            var precalcceil = (Mathf.Sqrt((8f * scaledValue) + 1f) - 1) / 2f;
            return precalcceil * scale;
        }

        /// <summary>
        /// A negative Current is a cost, payable when the held amount covers it; e.g. 5 held and
        /// Current -8 leaves -3 and fails. A zero change always passes, even if the held amount is
        /// already below zero.
        /// </summary>
        public static bool CanPay(ItemModifier modifier)
        {
            var itemAmount = modifier.Item.Amount.Current + modifier.Current;
            return itemAmount >= 0 || Mathf.Approximately(modifier.Current, 0f);
        }

        public static bool TryToPay(ItemModifier modifier)
        {
            if (CanPay(modifier))
            {
                modifier.Item.Change(modifier.Add(), ResourceChangeType.Cost);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the front entry is checked; an empty queue counts as payable.
        /// </summary>
        public static bool CanPay(Queue<ItemModifier> queue)
        {
            if (queue.Count == 0)
            {
                return true;
            }

            return CanPay(queue.Peek());
        }

        /// <summary>
        /// Pays front to back and stops at the first failure; that entry is already dequeued, later
        /// entries stay queued and earlier payments remain applied. A null or empty queue returns
        /// true.
        /// </summary>
        public static bool TryToPay(Queue<ItemModifier> queue)
        {
            while (queue != null && queue.Count > 0)
            {
                var modifier = queue.Dequeue();
                var canPay = TryToPay(modifier);

                if (!canPay)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Cost of buying what a modifier lacks: null for gems, a gem price for resources via
        /// CalculateCost (null for resources outside the factor table), the shop's cost for parts,
        /// and null otherwise.
        /// </summary>
        public static ItemModifier RequiresToBuy(ItemModifier modifier)
        {
            var resource = modifier.Item as Resource;

            if (resource is Resource && resource.Id == "resource_gem")
            {
                return null;
            }

            if (resource is Resource)
            {
                return CalculateCost(modifier);
            }

            var part = modifier.Item as Part;
            if (part is Part)
            {
                var costGain = ShopManager.instance.GetCostGainForObject(part);
                return costGain?.CostItemModifier;
            }

            return null;
        }

        public static bool CanBuy(ItemModifier itemModifier)
        {
            return ShopManager.instance.CanBuy(itemModifier);
        }

        public static Queue<ItemModifier> PurchaseQueue(ItemModifier input)
        {
            var inputs = new List<ItemModifier>();
            inputs.Add(input);
            return PurchaseQueue(inputs);
        }
        /// <summary>
        /// Builds levels of requirements, then merges and orders them into a payment queue that
        /// starts with the deepest requirements.
        /// </summary>
        public static Queue<ItemModifier> PurchaseQueue(List<ItemModifier> input)
        {
            var inputs = new List<List<ItemModifier>>();
            inputs.Add(new List<ItemModifier>(input));

            // Level 0 is a copy of the input. Each unpayable entry adds the buy cost of its
            // Missing() part to one next level created on demand; the loop bound grows as levels
            // are appended, so levels are walked breadth-first until one needs nothing further. A
            // gem cost yields no next level.
            for (int i = 0; i < inputs.Count; i++)
            {
                var items = inputs[i];
                List<ItemModifier> require = null;

                foreach (var item in items)
                {
                    if (!CanPay(item))
                    {
                        var requiredModifier = RequiresToBuy(item.Missing());
                        if (requiredModifier != null)
                        {
                            if (require == null)
                            {
                                require = new List<ItemModifier>();
                                inputs.Add(require);
                            }

                            require.Add(requiredModifier);
                        }
                    }
                }
            }

            // Drains levels from the deepest back toward the input. A merged modifier takes the
            // Item of the last entry of the level it starts in and absorbs every entry with that
            // Item in each level swept; a level lacking that Item closes it. E.g. an unpayable
            // wood cost plus its gem price queues gem, then wood.
            var orderedQueue = new Queue<ItemModifier>();
            ItemModifier currentModifier = null;

            while (inputs.Count > 0)
            {
                for (int i = inputs.Count - 1; i >= 0; i--)
                {
                    var list = inputs[i];
                    var found = false;

                    if (currentModifier == null && list.Count > 0)
                    {
                        currentModifier = new ItemModifier();
                        currentModifier.Item = list[list.Count - 1].Item;
                        orderedQueue.Enqueue(currentModifier);
                    }
                    for (int j = list.Count - 1; j >= 0; j--)
                    {
                        var modifier = list[j];
                        if (modifier.Item == currentModifier.Item)
                        {
                            found = true;

                            currentModifier.Change(modifier.Add());
                            list.Remove(modifier);
                        }
                    }

                    if (list.Count == 0)
                    {
                        inputs.Remove(list);
                    }

                    // sluta i leveln, börja på nästa level
                    if (!found && inputs.Count > 0)
                    {
                        currentModifier = null;
                    }
                }
            }

            return orderedQueue;
        }

        // NOTE: This is the method to calculate the cost to buy something, using resources
        public static ItemModifier CalculateCost(ItemModifier gainModifier, ItemModifier costModifier = null)
        {
            // Only resources in the factor table have a price; any other id, gems included,
            // returns null.
            if (!resourceFactors.ContainsKey(gainModifier.Item.Id))
            {
                return null;
            }

            var gainAmount = Mathf.Abs(gainModifier.Current);


            var i1 = 0;
            var i2 = 0;
            var x1 = 0f;
            var x2 = 0f;

            var y1 = 0f;
            var y2 = 0f;

            var factor = 0f;

            resourceFactors.TryGetValue(gainModifier.Item.Id, out factor);
            // Stops at the first segment whose range contains the amount; an amount above the last
            // bound keeps the last segment, so the price extrapolates along it.
            for (var i = 1; i < resourceRange.Count; i++)
            {
                i1 = i2;
                i2 = i;

                x1 = resourceRange[i1];
                x2 = resourceRange[i2];


                y1 = gemRange[i1];
                y2 = gemRange[i2];

                if (gainAmount >= resourceRange[i1] && gainAmount <= resourceRange[i2])
                {
                    break;
                }
            }

            // Interpolates between the segment's gem ends, divides by the factor and rounds up.
            // E.g. 250 wood: segment 100–400 maps to 25–100 gems, (250 - 100) / 4 + 25 = 62.5, /
            // 0.9 = 69.4, so 70 gems.
            var output = Mathf.Ceil((((gainAmount - x1) / ((x2 - x1) / (y2 - y1))) + y1) / factor);

            if (costModifier == null)
            {
                costModifier = new ItemModifier();
                costModifier.Item = Collection.GetObject<Resource>("resource_gem");
            }

            // Negative because it is a cost; a passed-in costModifier is overwritten and returned.
            costModifier.Current = -output;

            return costModifier;
        }

        // The resource amount that gems buy: CalculateCost's curve read backwards
        public static float CalculateGain(int gems, string id)
        {
            // The same curve inverted: gems times the factor is located among the gemRange bounds,
            // capped at the last segment, and mapped to a resource amount rounded down. E.g. 63
            // gems of food: 63 lies in 25–100, so (63 - 25) * 300 / 75 + 100 = 252.
            var y = gems * ResourceFactor(id);
            var i = 1;
            while (i < gemRange.Count - 1 && y > gemRange[i])
            {
                i++;
            }

            return Mathf.Floor((y - gemRange[i - 1]) * (resourceRange[i] - resourceRange[i - 1]) / (gemRange[i] - gemRange[i - 1]) + resourceRange[i - 1]);
        }

        public static float ResourceFactor(string id)
        {
            float factor;
            // Unknown ids count as factor 1.
            return resourceFactors.TryGetValue(id, out factor) ? factor : 1f;
        }

        public static ItemModifier CalculateRefill(ItemModifier modifier)
        {
            // Sets Current to the room left below Max, e.g. max 100 holding 30 gives 70; the
            // passed modifier itself is changed and returned.
            modifier.Current = modifier.Item.Amount.Max - modifier.Item.Amount.Current;
            return modifier;
        }
    }
}
