using CardEngine.CardTarget;

namespace CardEngine.CardCondition
{
    /// <summary>
    /// A condition on one target of the card.
    /// </summary>
    public interface ITargetCondition
    {
        bool IsFullfillForTarget(CardTargetContext targetContext, Target target);
    }
}
