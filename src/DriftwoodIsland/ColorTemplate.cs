/*
 * Pairs a named color kind with the actual color it shows.
 */
using System;
using UnityEngine;

namespace DriftwoodIsland
{
	[Serializable]
	public struct ColorTemplate
	{
		public ColorType type;
		public Color color;
	}
}
