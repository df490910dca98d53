/*
 * Serializable holder of pirate flag data: a list of flags and a list of flag image names. Both
 * are set by field initializers, so each new instance starts with 28 entries in each list. Every
 * flag starts true.
 */
using System.Collections.Generic;
using DriftwoodIsland.Data;

[System.Serializable]
public class PirateFlagData
{
	public List<bool> hasFlags = new List<bool>() { true, true, true,  true,  true,  true,  true,  true,  true,  true,  
	                                                true, true, true,  true,  true,  true,  true,  true,   true,  true, 
	                                                true, true, true,  true,  true,  true,  true,  true};
	
	/// <summary>
	/// The image names appear in numbered order, one per flag.
	/// </summary>
	public List<string> pirateImageNames = new List<string>()  { "flag01_r",   "flag02_r",    "flag03_r",    "flag04_b",    "flag05_b",    "flag06_b",    "flag07_b",    "flag08_b",    "flag09_b",  "flag10_b",
                                                                 "flag11_b",  "flag12_b",    "flag13_b",    "flag14_b",    "flag15_b",    "flag16_b",    "flag17_b",    "flag18_b",    "flag19_b",  "flag20_b",
                                                                 "flag21_b",  "flag22_b",    "flag23_b",    "flag24_b",    "flag25_b",    "flag26_b",    "flag27_b",    "flag28_b" };
}
