namespace CardEngine
{
    public enum CardInstanceType
    {
        /// <summary>
        /// Made during a battle: it leaves its deck when the battle ends.
        /// </summary>
        BattleCard,
        PermanentCard,
        /// <summary>
        /// Made by a preview: the preview removes it again.
        /// </summary>
        PreviewCard
    }
}
