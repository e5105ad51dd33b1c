/*
 * Holds the effect sequence until a character picked by expression stands on a node picked by
 * expression, checking the character's anchor cell every frame. It sends no movement or pause
 * request itself, so other effects must bring the character there. A character already on the node
 * ends the wait at once, and otherwise only the cancellation token ends it early.
 */
using Cysharp.Threading.Tasks;
using ExpressionEngine;
using EVROLIN;
using EVROLIN.Navigation;
using System.Threading;
using UnityEngine;

namespace CardEngine.CardEffect
{
    [System.Serializable]
    public class WaitForCharacterToReachNode : CardEffectBase, IMonsterEffect
    {
        [SerializeField] private ICharacterExpression<CardEffectExpressionContext> character = new ICharacterExpression<CardEffectExpressionContext>();
        [SerializeField] private NavigationNodeExpression<CardEffectExpressionContext> node = new NavigationNodeExpression<CardEffectExpressionContext>();

        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken = default)
        {
            var evaluatedCharacter = character.Evaluate(() => new CardEffectExpressionContext(effectContext));
            var evaluatedNode = node.Evaluate(() => new CardEffectExpressionContext(effectContext));

            await UniTask.WaitWhile(() => evaluatedCharacter.NavigationAnchor.CurrentCell != evaluatedNode, cancellationToken: cancellationToken);
        }
    }
}
