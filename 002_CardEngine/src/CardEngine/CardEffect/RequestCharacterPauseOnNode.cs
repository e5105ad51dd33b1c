/*
 * Asks a character picked by expression to pause on a node picked by expression, then can wait
 * until it stands on that node. The pause request is sent only while the character is moving, but
 * the wait runs in either case. A still character away from the node therefore keeps the wait
 * pending until it gets there or the token is cancelled.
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
    public class RequestCharacterPauseOnNode : CardEffectBase, IMonsterEffect
    {
        [SerializeField] bool waitForTargetOnNode = true;
        [SerializeField] private ICharacterExpression<CardEffectExpressionContext> character = new ICharacterExpression<CardEffectExpressionContext>();
        [SerializeField] private NavigationNodeExpression<CardEffectExpressionContext> node = new NavigationNodeExpression<CardEffectExpressionContext>();

        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken = default)
        {
            var evaluatedCharacter = character.Evaluate(() => new CardEffectExpressionContext(effectContext));
            var evaluatedNode = node.Evaluate(() => new CardEffectExpressionContext(effectContext));

            if (evaluatedCharacter != null && evaluatedCharacter.TryGetComponent<LocomotionComponent>(out var locomotionComponent))
            {
                if (locomotionComponent.IsMoving())
                {
                    locomotionComponent.RequestPauseOnCell(evaluatedNode);
                }

                if (waitForTargetOnNode)
                {
                    // Checks the anchor's current cell every frame; a character already on the
                    // node ends the wait at once.
                    await UniTask.WaitWhile(() => evaluatedCharacter.NavigationAnchor.CurrentCell != evaluatedNode, cancellationToken: cancellationToken);
                }
            }
        }
    }
}
