namespace Battle
{
    /// <summary>
    /// The phases of a battle turn, in the order they run.
    /// </summary>
    public enum TurnPhase
    {
        BeginTurn,
        Draw,
        HeroesTurn,
        EndTurn,
        MonstersTurn
    }
}
