/*
 * Generates a random grind story from an XML template. Create groups the child nodes of each
 * template depth element into buckets. Build then grows a tree by drawing chunks from those
 * buckets, 2 or 3 children per level, and collects one choice per leaf. The choices are shuffled,
 * and a tier-based power curve in N decides how many are marked correct; each choice receives the
 * found or notFound story. Finally a grindSettings element with target max N is prepended.
 * outputDoc, templateDoc and chunks are shared between these helpers and hold meaningful data only
 * during a Create call.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using Object = System.Object;
using UnityEngine;

public class GrindStoryInterpreter
{
	/// <summary>
	/// Minimum number of correct choices for each tier.
	/// </summary>
	public enum TargetNum { TIER_1 = 3, TIER_2 = 4, TIER_3 = 5}
	private XmlDocument outputDoc;
	private XmlDocument templateDoc;

	private List<List<XmlNode>> chunks;

	/// <summary>
	/// Any tier other than 1, 2 or 3 falls back to tier 1, as GetA and GetB also do.
	/// </summary>
	public TargetNum GetTargetNumByTier(int tier) {
		switch (tier) {
		case 1: return TargetNum.TIER_1;
		case 2: return TargetNum.TIER_2;
		case 3: return TargetNum.TIER_3;
		default: return TargetNum.TIER_1;
		}
	}

	// Fit a Exp Function y = ax^(B)
	public float GetA(int tier) {
		switch (tier) {
		case 1: return 2.8005548f;
		case 2: return 3.7950995f;
		case 3: return 4.825177f;
		default: return 2.8005548f;
		} 
	}
	public float GetB(int tier) {
		switch (tier) {
		case 1: return -0.97061443f;
		case 2: return -0.9739398f;
		case 3: return -0.9773498f;
		default: return -0.97061443f;
		} 
	}

	/// <summary>
	/// Produces grindSettings/target with current set to 0 and max set to N.
	/// </summary>
	public XmlNode CreateSettings(int N, int tier) {
		XmlElement grindSettings = outputDoc.CreateElement("grindSettings");
		XmlElement targetSettings = outputDoc.CreateElement("target");
		grindSettings.AppendChild(targetSettings);
		XmlAttribute current = outputDoc.CreateAttribute("current");
		targetSettings.Attributes.Append(current);
		XmlAttribute max = outputDoc.CreateAttribute("max");
		targetSettings.Attributes.Append(max);

		max.Value = N.ToString();
		current.Value = "0";
		
		return grindSettings;
	}

	public String Create(String template, int N, int tier, int maxDepth)
	{
		templateDoc = new XmlDocument();
		templateDoc.LoadXml(template);

		chunks = new List<List<XmlNode>>();

		XmlNode templateNode = templateDoc.SelectSingleNode("//template");
		// Bucket i holds every child node of the i-th depth element and is drawn from at depth i.
		foreach(XmlNode node in templateNode.SelectNodes("./depth"))
		{
			List<XmlNode> chunk = new List<XmlNode>();
			foreach(XmlNode inner in node.SelectNodes("./child::node()"))
			{
				chunk.Add(inner);
			}
			chunks.Add(chunk);
		}

		outputDoc = new XmlDocument();
		List<XmlNode> choices = Build(null, 0, maxDepth);
		// Randomize the order of the choices
		choices = choices.OrderBy(x => UnityEngine.Random.value).ToList();


		float a = GetA(tier); 
		float B = GetB(tier);
		// Share of correct choices: tier 1 with N 10 gives (10/2.8006)^(1/-0.9706) ≈ 0.27, and
		// with 20 choices 5.4 is within the clamp range 3..19.
		float m = Mathf.Pow(N / a, 1f / B);
		Log.log(this, m);
		Log.log(this, choices.Count);
		float numCorrectF = m * choices.Count;
		// The clamp keeps at least the tier minimum correct and, when there are enough choices, at
		// least one wrong.
		numCorrectF = Mathf.Clamp(numCorrectF, (float)GetTargetNumByTier(tier), choices.Count - 1);

		for(int i = 0; i < choices.Count; i++)
		{
			XmlAttribute correctAttribute = outputDoc.CreateAttribute("correct");

			// Comparing the index with a fractional count rounds it up, so 5.4 marks indexes 0 to
			// 5, six choices, correct; the earlier shuffle makes which ones random.
			bool correct = i < numCorrectF;
			correctAttribute.Value = correct?"true":"false";

			// ImportNode copies the chosen end story from the template into the output document.
			choices[i].AppendChild(outputDoc.ImportNode(FetchEndNode(correct), true));
			choices[i].Attributes.Append(correctAttribute);
		}

		XmlNode grindNodes = outputDoc.SelectSingleNode("//grind");
		grindNodes.PrependChild(CreateSettings(N, tier));

		// Per-call state is dropped so the next Create starts empty.
		templateDoc = null;


		foreach( List<XmlNode> allDepth in chunks)
		{
			allDepth.Clear();
		}  
		chunks.Clear ();

		return outputDoc.OuterXml;
	}
	
	/// <summary>
	/// Removing the chunk means each template chunk is used at most once, so a bucket must hold at
	/// least as many chunks as picks at that depth; an empty bucket makes bucket[index] throw.
	/// </summary>
	private XmlNode FetchAtDepth(int depth)
	{
		List<XmlNode> bucket = chunks[depth];
		int index = UnityEngine.Random.Range(0, bucket.Count);
		XmlNode chunk = bucket[index];
		bucket.RemoveAt(index);
		return chunk;
	}
		
	private XmlNode FetchEndNode(bool found)
	{
		if(found == true)
		{
			return templateDoc.SelectSingleNode("//response/found/story");
		}
		else
		{
			return templateDoc.SelectSingleNode("//response/notFound/story");
		}
	}

	/// <summary>
	/// Builds recursively. Depth 0 makes the root chunk the document element and continues from its
	/// last grind element. Each depth below maxDepth appends 2 or 3 chunks and recurses into each
	/// one's story. At maxDepth one choice is returned. With maxDepth 3 that yields between 4 and 9
	/// choices. The // paths search the whole output document, so they pick the last matching node
	/// in document order.
	/// </summary>
	private List<XmlNode> Build(XmlNode parent, int currentDepth, int maxDepth)
	{
		if( parent == null && currentDepth == 0)
		{
			parent = outputDoc.ImportNode(FetchAtDepth(currentDepth),  true);
			outputDoc.AppendChild(parent);

			parent = parent.SelectSingleNode("(//grind)[last()]");
			return Build(parent, currentDepth + 1, maxDepth);
		}
		
		// last
		if( parent != null && currentDepth == maxDepth)
		{
			parent = parent.SelectSingleNode("(//choice)[last()]");
			return new List<XmlNode>(){ parent };
		}
		
		// The integer Random.Range excludes its upper bound, so count is 2 or 3.
		int count = UnityEngine.Random.Range(2, 4);
		List<XmlNode> list = new List<XmlNode>();
		
		while(count-- > 0)
		{
			XmlNode node = outputDoc.ImportNode(FetchAtDepth(currentDepth), true);
			parent.AppendChild(node);
			node = node.SelectSingleNode("(//story)[last()]");
			
			list.AddRange( Build(node, currentDepth + 1, maxDepth) );
		}
		return list;
	}
	 
	public List<XmlNode> GetChoices(XmlNode node)
	{
		XmlNodeList nodes = node.SelectNodes("./choice");
		return ToList(nodes);
	}

	/// <summary>
	/// Overwrites the attribute when it already exists; otherwise it creates the attribute in
	/// outputDoc and appends it.
	/// </summary>
	private void SetTag(XmlNode node, string tag, string value)
	{
		XmlAttribute attribute = GetTag(node, tag);
		if( attribute == null )
		{
			attribute = outputDoc.CreateAttribute(tag);
			node.Attributes.Append(attribute);
		}
		attribute.Value = value;
	}
	
	private XmlAttribute GetTag(XmlNode node, string tag)
	{
		return (XmlAttribute)node.Attributes.GetNamedItem(tag);
	}
	
	private List<XmlNode> ToList(XmlNodeList list)
	{
		return list.Cast<XmlNode>().ToList();
	}
}
