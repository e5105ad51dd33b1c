/*
 * Moves a character picked by expression to a cell picked by expression. The shared DoMove handles
 * pathfinding, trimming, movement point cost and waiting for completion. Nothing happens if the
 * character evaluates to null or the cell is invalid.
 */
using Cysharp.Threading.Tasks;
using ExpressionEngine;
using GameplayAttributes;
using EVROLIN;
using EVROLIN.Navigation;
using System.Threading;

namespace CardEngine.CardEffect
{
    [System.Serializable]
    public class MoveCharacterToCell : MoveCharacterBase
    {
        [UnityEngine.SerializeField] private ICharacterExpression<CardEffectExpressionContext> character = new ICharacterExpression<CardEffectExpressionContext>();
        [UnityEngine.SerializeField] private NavigationNodeExpression<CardEffectExpressionContext> destinationCell = new NavigationNodeExpression<CardEffectExpressionContext>();

        public override bool SupportPreview => true;

        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken = default)
        {
            // Both expressions are evaluated before either result is checked, and each gets its
            // own context instance.
            var characterToMove = character.Evaluate(() => new CardEffectExpressionContext(effectContext));
            var desiredDestination = destinationCell.Evaluate(() => new CardEffectExpressionContext(effectContext));

            if (characterToMove != null && desiredDestination.IsValid())
            {
                await DoMove(effectContext, characterToMove, desiredDestination, previewContext, cancellationToken);
            }
        }
    }
}
