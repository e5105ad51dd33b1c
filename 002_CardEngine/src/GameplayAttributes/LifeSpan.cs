/*
 * How long a modifier lasts: permanently, or for a number of battles.
 */
namespace GameplayAttributes
{
    public enum LifeSpan
    {
        Permanent,
        NumberOfBattles
    }
}
