/*
 * The pirate island's timer on the map.
 */
public class PirateTimer : GeneralTimer
{
}
