/*
 * Holds one choice button's look as a serializable struct whose == and != compare only type and
 * size, so templates with different colours or sprites still count as equal.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace DriftwoodIsland
{
	[Serializable]
	public struct ChoiceTemplate
	{
		public ChoiceSize size;
		public ChoiceType type;
		
		public ColorType fill;
		public ColorType outline;
		public ColorType shadow;
		public Sprite normalSprite;
		public Sprite pressedSprite;
		public Sprite inactiveSprite;
		
		public float height;
		
		/// <summary>
		/// Defers to the default value-type comparison over every field, not the type-and-size test
		/// that == uses.
		/// </summary>
		public override bool Equals (object o) {
			return base.Equals (o);
		}
		public override int GetHashCode () {
			return base.GetHashCode ();
		}
		public override string ToString () {
			return string.Format ("[ChoiceTemplate]");
		}
		public static bool operator == (ChoiceTemplate itemA, ChoiceTemplate itemB) {
			return itemA.type == itemB.type && itemA.size == itemB.size;
		}
		public static bool operator != (ChoiceTemplate itemA, ChoiceTemplate itemB) {
			return itemA.type != itemB.type || (itemA.size != itemB.size);
		}
	}
}
