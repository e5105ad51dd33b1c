using ExpressionEngine;
using EVROLIN;

namespace CardEngine.CardEffect {
    /// <summary>
    /// A formula whose result is a character.
    /// </summary>
    [System.Serializable]
    internal class ICharacterExpression<TContext> : ValueExpression<TContext, ICharacter>
        where TContext : ExpressionContextBase {
    }
}
