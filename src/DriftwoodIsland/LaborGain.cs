/*
 * Holds one offline-production window: a start and end time, a per-resource production map, and
 * flags for whether the gain is boosted and collected. hasStart and hasEnd turn true only through
 * the Start and End setters, so HasDuration reports whether both have been assigned. The
 * Production setter drops near-zero entries and caches the count behind HasProduction.
 * CalculateGains turns the map into a sorted list of whole gains.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

namespace DriftwoodIsland
{
	public class LaborGain
	{
		public const float BOOST = 0.5f;
		
		private bool isBoosted;
		
		private Dictionary<Resource, ItemModifier> production;
		private int count;
		
		private DateTime start;
		private DateTime end;
		public bool hasStart;
		public bool hasEnd;
		
		public LaborGain(){
			
		}
		
		public TimeSpan Duration {
			// If End was never set, end is DateTime.MinValue, so the result is negative.
			get { return end - start; }
		}
		
		public DateTime Start {
			get { return start; }
			set {
				start = value;
				hasStart = true;
			}
		}
		
		public DateTime End { 
			get { return end; }
			set {
				end = value;
				hasEnd = true;
			}
		}
		
		public bool IsCollected { get; set; }
		
		public bool HasDuration {
			get { return hasStart && hasEnd; }
		}
		
		public Dictionary<Resource, ItemModifier> Production { 
			set {
				production = value;
				// A null or empty map becomes an empty dictionary, and a count of 0 makes
				// HasProduction false.
				if(production == null || production.Count == 0){
					production = new Dictionary<Resource, ItemModifier>();
					count = 0;
					return;
				}
				
				// The keys are copied to a list so entries can be removed without changing the
				// collection being enumerated.
				List<Resource> keys = production.Keys.ToList();
				for(int i=keys.Count-1; i>=0; i--) {
					ItemModifier item = null;
					if(production.TryGetValue(keys[i], out item)){
						if(Mathf.Approximately(item.Current, 0)){
							production.Remove(keys[i]);
						}
					}
				}
				
				count = production.Count;
			}
		}
		
		public bool HasProduction {
			get { return count > 0; }
		}
		
		public bool IsBoosted{
			get { return isBoosted; }
			set{
				isBoosted = value;
			}
		}
		
		public List<ItemModifier> CalculateGains(){
			List<ItemModifier> gains = new List<ItemModifier>();
			if(production == null){
				return gains;
			}
			
			try{
				foreach(KeyValuePair<Resource, ItemModifier> item in production){
					ItemModifier gain = new ItemModifier();
					gain.Item = item.Value.Item;
					gain.Current = item.Value.Current;
					if(isBoosted){
						// For example, 4 wood boosted becomes 6.
						gain.Current *= 1.5f;
					}
					
					// Amounts below 1 are dropped: 0.8 is dropped unboosted, but boosted it
					// becomes 1.2 and is kept.
					if(gain.Current >= 1f){
						gains.Add(gain);
					}
				}
				
				List<string> order = new List<string>{"resource_food", "resource_wood", "resource_stone", "resource_rope", "resource_metal", "resource_coal", "resource_gem"};
				// IndexOf returns -1 for ids not listed, so those items sort before food.
				gains = gains.OrderBy(x => order.IndexOf(x.Item.Id)).ToList();
			}catch{}
			
			return gains;
		}
	}
}
