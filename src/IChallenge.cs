/// <summary> Marks a pirate challenge's saved state. </summary>
public interface IChallenge { }
