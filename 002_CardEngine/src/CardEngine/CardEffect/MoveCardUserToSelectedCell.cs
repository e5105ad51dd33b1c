/*
 * Moves the card user to the cell of the first selected target through the shared DoMove logic.
 * Extra targets are logged as an error and ignored. Nothing moves when there are no targets, no
 * card user, or the cell is invalid.
 */
using Cysharp.Threading.Tasks;
using EVROLIN;
using EVROLIN.Navigation;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace CardEngine.CardEffect
{
    [System.Serializable]
    public class MoveCardUserToSelectedCell : MoveCharacterBase
    {
        public override bool SupportPreview => true;

        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken = default)
        {
            if (effectContext.targets != null && effectContext.targets.targets.Count > 0)
            {
                if(effectContext.targets.targets.Count > 1)
                {
                    Debug.LogError("targets has more than one target, additional target will be ignored");
                }

                // Only the target's cell is used here; any character on that cell is left to
                // DoMove's occupancy rules.
                var desiredDestination = effectContext.targets.targets.First().cell;
                if (effectContext.CardUser != null && desiredDestination.IsValid())
                {
                    await DoMove(effectContext, effectContext.CardUser, desiredDestination, previewContext, cancellationToken);
                }
            }
        }
    }
}
