/*
 * Asks every moving target character to pause on its own target cell, then can wait for each
 * target in turn to stand on its cell. All pause requests are sent before any waiting starts, so
 * no request is held back by waiting on another target.
 */
using Cysharp.Threading.Tasks;
using EVROLIN;
using System.Threading;
using UnityEngine;

namespace CardEngine.CardEffect
{
    [System.Serializable]
    public class RequestPauseOnTargetNode : CardEffectBase, IMonsterEffect
    {
        [SerializeField] bool waitForTargetOnNode = true;

        protected override bool DetectUsage() => true;

        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken = default)
        {
            foreach (var target in effectContext.targets.targets)
            {
                if (target.character != null && target.character.TryGetComponent<LocomotionComponent>(out var locomotionComponent))
                {
                    if(locomotionComponent.IsMoving())
                    {
                        locomotionComponent.RequestPauseOnCell(target.cell);
                    }
                }
            }

            if(waitForTargetOnNode)
            {
                // The waits run one after another, but all requests are already sent, so a target
                // that arrives early is simply passed when its turn comes.
                foreach (var target in effectContext.targets.targets)
                {
                    if (target.character != null)
                    {
                        await UniTask.WaitWhile(() => target.character.NavigationAnchor.CurrentCell != target.cell, cancellationToken: cancellationToken);
                    }
                }
            }
        }
    }
}
