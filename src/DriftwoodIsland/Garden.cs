/*
 * Wraps a garden story node for a garden minigame. Interpret builds it from the reader's node,
 * saves it, and queues a page action that raises onGardenStart. Load reads the icon info, the
 * type, the optional group id, the win and lose stories, and any saved data in the garden/save
 * CDATA section. Save writes the data back into that section and persists the node. LevelComplete
 * and End save first, then continue to the win story on the last level or to the lose story.
 */
using System;
using System.Xml;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using UnityEngine;

namespace DriftwoodIsland
{
	public class Garden
	{
		public XmlNode telling;
		public StoryReader storyReader;
		private string data;

		public static GardenEvent onGardenStart = new GardenEvent();

		public static void Interpret(StoryReader reader, StoryWriter writer, ChoiceHandler handler)
		{
			Garden garden = new Garden(reader.telling);
			garden.storyReader = reader;
			reader.Save(garden.telling);
			writer.PageQueue.Enqueue(() => { onGardenStart.Invoke(garden); });
		}
		
		public Garden ( System.Xml.XPath.XPathNavigator navigator )
		{
		}
		public Garden ( System.Xml.XmlNode node ) 
		{
			Load( node );
		}
		
		public GardenType Type { get; set; }
		public IconInfo IconInfo { get; set; }
		public XmlNode lose { get; set; }
		public XmlNode win { get; set; }
		public string Data { get; set; }
		public string GroupId { get; set; }
		
		public void Load(XmlNode node)
		{
			this.telling = node;
			// A null node leaves every property unset.
			if( telling == null)
			{
				return;
			}
			
			// An XPath that starts with // searches the whole owner document, not only the telling
			// subtree.
			XmlNode iconInfoNode = this.telling.SelectSingleNode("//garden/iconInfo");
			this.IconInfo = Collection.Factory.CreateIconInfo( Collection.Factory.CreateXMLReader( Collection.Factory.CreateXmlString( iconInfoNode ) ) );
			
			XmlNode type = this.telling.SelectSingleNode("//garden/levels/@type");
			// The levels type attribute is required; its name is matched to GardenType ignoring
			// case.
			this.Type = (GardenType)Enum.Parse( typeof(GardenType), type.Value, true);
			
			XmlNode groupIdNode = this.telling.SelectSingleNode("//garden/levels/@id");
			if( groupIdNode != null )
			{
				this.GroupId = groupIdNode.Value;
			}
			else
			{
				this.GroupId = null;
			}
			
			this.win = this.telling.SelectSingleNode("//garden/win/story");
			this.lose = this.telling.SelectSingleNode("//garden/lose/story");
			
			XmlNode saveNode = this.telling.SelectSingleNode("//garden/save");
			
			try
			{
				if( saveNode != null)
				{
					// If the first child of save is not a CDATA section, the cast throws, the
					// catch drops the error, and data keeps its previous value.
					XmlCDataSection cData = (XmlCDataSection)saveNode.ChildNodes[0];
					this.data = cData.Data;
				}
			}
			catch
			{
			}
		}
		public void Save ( string data )
		{
			this.data = data;
			
			XmlNode node = this.telling.SelectSingleNode("//garden/save");
			if( node == null )
			{
				// A missing save element is created and appended to the first garden element in
				// the document.
				node = this.telling.OwnerDocument.CreateElement("save");
				
				XmlNode garden = this.telling.SelectSingleNode("//garden");
				garden.AppendChild(node);
			}
			XmlCDataSection cData = this.telling.OwnerDocument.CreateCDataSection( data );
			// Setting InnerXml replaces whatever the save element held with the single new CDATA
			// section.
			node.InnerXml = cData.OuterXml;
			
			storyReader.Save( this.telling );
		}

		public string Start ()
		{
			if( this.data != null)
			{
				return this.data;
			}
			return null;
		}
		/// <summary>
		/// Returns true only when lastLevel is set and the win story has been read.
		/// </summary>
		public bool LevelComplete ( string data, bool lastLevel )
		{
			Save(data);
			if( lastLevel == true )
			{
				storyReader.Read( this.win );
				return true;
			}
			return false;
		}
		/// <summary>
		/// Always returns true; skipRead saves the data without going on to the lose story.
		/// </summary>
		public bool End( string data, bool skipRead = false )
		{
			Save(data);
			
			if( skipRead == false)
			{
				storyReader.Read( this.lose );
			}
			return true;
		}
	}
	public class GardenEvent : UnityEngine.Events.UnityEvent<Garden>
	{
	}
}
