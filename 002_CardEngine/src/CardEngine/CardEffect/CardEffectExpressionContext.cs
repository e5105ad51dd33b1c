using System.Collections.Generic;
using Battle;
using EVROLIN;
using ExpressionEngine;

namespace CardEngine.CardEffect
{
    /// <summary>
    /// What the formulas of an effect can read: the card user, its weapon, the card, the battle,
    /// and the named variables of the context (Self, Owner, Trigger for triggered effects).
    /// </summary>
    public class CardEffectExpressionContext : ContextWithAttributes, IAdditionalVariablesProvider
    {
        private readonly CardEffectContextBase context;

        public CardEffectExpressionContext(CardEffectContextBase context)
        {
            this.context = context;
        }

        public ICharacter CardUser => context.CardUser;

        public IWeapon Weapon => context.Weapon;

        public CardInstance Card => context.CardInstance;

        public BattleManagerBase BattleManager => context.BattleManager;

        /// <summary>
        /// The damage computed so far by the effects of the card, before their targets.
        /// </summary>
        public int BaseDamage => (context as CardEffectContext)?.BaseDamage ?? 0;

        public Dictionary<string, IAdditionalVariableInfo> AdditionalVariables => context.AdditionalVariables;
    }
}
