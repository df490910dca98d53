/*
 * Flag enums for kinds of choice and interaction, plus a serializable struct that groups an owning
 * object, an interaction type and its story choices.
 */
using System.Collections.Generic;
using System.Xml;
using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
	[System.Flags]
	public enum ChoiceType
	{
		/// <summary>
		/// Each value is a distinct power of two, so values can be combined with bitwise OR; bit 1
		/// has no member.
		/// </summary>
		None = 0
		, End = 2
		, Continue = 4
		, Fight = 8
		, Story =16
		, Shortcut = 32
		, TheEnd = 64
		, Restart = 128
		, Escape = 256
		, Cost = 512
		, Gain = 1024
		, Garden = 2048
		, HuntEnd = 4096
		, GrindEnd = 8192
		, Ad = 16384
		, NoIcon = 32768
		, Disabled = 65536
		, Default = 131072
	}

	[System.Flags]
	public enum StoryInteractionType
	{
		/// <summary>
		/// These types can also be combined as flags.
		/// </summary>
		None = 0
		, Choice = 1
		, PartShop = 2
	}

	[System.Serializable]
	public struct StoryInteraction
	{
		public 	DriftwoodIsland.Data.Base 		Owner;
		public 	StoryInteractionType			Type;
		public  List<StoryChoice> 				Choices;
	}
}
