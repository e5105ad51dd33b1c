/*
 * The kinds a card can belong to, stored on each CardDescriptor.
 */
namespace CardEngine
{
    public enum CardCategory
    {
        HeroCard,
        CommandCard,
        MantraCard
    }
}
