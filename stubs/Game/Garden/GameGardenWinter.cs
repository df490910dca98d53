// Stand-in for the winter garden minigame's prefab ("GameGardenWinter"): the same stand-in board as
// GameGarden, under the prefab name that DialogGardenWinter loads.
namespace TinkerIsland.Game.Garden
{
    public class GameGardenWinter : GameGarden
    {
    }
}
