/*
 * Cancels a pending pause of a character on a navigation node. Both the character and the node
 * come from configured expressions evaluated against the effect context. The cancel goes only to
 * the character's LocomotionComponent, and only while the character is moving; a preview does
 * nothing.
 */
using ExpressionEngine;
using EVROLIN;
using EVROLIN.Navigation;
using UnityEngine;

namespace CardEngine.CardEffect
{
    [System.Serializable]
    public class CancelPauseOnNode : CardEffectBase, IMonsterEffect
    {
        [SerializeField] private ICharacterExpression<CardEffectExpressionContext> character = new ICharacterExpression<CardEffectExpressionContext>();
        [SerializeField] private NavigationNodeExpression<CardEffectExpressionContext> node = new NavigationNodeExpression<CardEffectExpressionContext>();

        protected override void OnApplyEffectImmediate(CardEffectContext effectContext, PreviewContext previewContext)
        {
            // A non-null preview context means the effect is only being previewed, so locomotion
            // is left untouched.
            if (previewContext == null)
            {
                var evaluatedCharacter = character.Evaluate(() => new CardEffectExpressionContext(effectContext));
                var evaluatedNode = node.Evaluate(() => new CardEffectExpressionContext(effectContext));

                if (evaluatedCharacter != null && evaluatedCharacter.TryGetComponent<LocomotionComponent>(out var locomotionComponent))
                {
                    // A character that is standing still has no pause in progress, so no cancel is
                    // sent.
                    if (locomotionComponent.IsMoving())
                    {
                        locomotionComponent.CancelPauseOnCell(evaluatedNode);
                    }
                }
            }
        }
    }
}
