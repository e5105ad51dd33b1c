/*
 * Defines three card rarity values, numbered 0, 1 and 2 in declaration order.
 */
namespace CardEngine
{
    public enum CardRarity
    {
        Common,
        Rare,
        Legendary
    }
}
