/*
 * Two kinds of energy change, Heal and Damage, held by ChangeTransition.type.
 */
namespace DriftwoodIsland.Data
{
    public enum ChangeTransitionType
    {
        Heal,
        Damage
    }
}
