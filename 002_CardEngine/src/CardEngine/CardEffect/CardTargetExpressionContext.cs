using EVROLIN;
using EVROLIN.Navigation;

namespace CardEngine.CardEffect
{
    /// <summary>
    /// The formula context of an effect about one target: the target's character, if any, and
    /// its cell.
    /// </summary>
    public class CardTargetExpressionContext : CardEffectExpressionContext
    {
        private readonly CardEffectContextBase context;
        private readonly Target target;

        public CardTargetExpressionContext(CardEffectContextBase context, Target target) : base(context)
        {
            this.context = context;
            this.target = target;
        }

        public ICharacter TargetCharacter => target.character;

        public NavigationNode TargetCell => target.cell;

        /// <summary>
        /// The damage the effects of the card have dealt to the target's character so far.
        /// </summary>
        public int DamageToTarget
        {
            get
            {
                int damage = 0;
                if (target.character != null && context is CardEffectContext effectContext)
                {
                    effectContext.TargetDamage.TryGetValue(target.character, out damage);
                }
                return damage;
            }
        }
    }
}
