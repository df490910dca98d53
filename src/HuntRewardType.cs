/*
 * Serializable enum of the kinds of item a hunt reward can give.
 */
using System;

[Serializable]
public enum HuntRewardType
{
    Resource,
    Essence,
    Potion,
    Pearl,
    Part,
	Gem
}
