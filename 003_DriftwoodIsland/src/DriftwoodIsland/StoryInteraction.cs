using System.Collections.Generic;
using System.Xml;
using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
	[System.Flags]
	public enum ChoiceType
	{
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
	}

	[System.Flags]
	public enum StoryInteractionType
	{
		None = 0
		, Choice = 1
		, PartShop = 2
	}

	[System.Serializable]
	public struct StoryChoice
	{
		public XmlNode content;
		public XmlNode next;
		public ChoiceType type;
		public string shortcut;
		public string text;
		public CostGain costGain;
		public string uid;
		public System.Action<StoryChoice> callback;
		public object payload;
	}
	
	[System.Serializable]
	public struct StoryInteraction
	{
		public 	DriftwoodIsland.Data.Base 		Owner;
		public 	StoryInteractionType			Type;
		public  List<StoryChoice> 				Choices;
	}
}
