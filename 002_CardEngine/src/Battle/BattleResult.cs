/*
 * Outcome of a battle; None while both sides still have someone alive.
 */
namespace Battle
{
    public enum BattleResult
    {
        None,
        HeroesWon,
        MonstersWon
    }
}
