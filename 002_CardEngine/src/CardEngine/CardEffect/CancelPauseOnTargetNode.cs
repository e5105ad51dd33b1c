/*
 * Cancels the pause of every selected target on its own target cell, instead of one character and
 * node from expressions. Only targets with a character that has a LocomotionComponent and is
 * currently moving are affected, and previews do nothing.
 */
using EVROLIN;
using UnityEngine;

namespace CardEngine.CardEffect
{
    [System.Serializable]
    public class CancelPauseOnTargetNode : CardEffectBase, IMonsterEffect
    {
        protected override bool DetectUsage() => true;

        protected override void OnApplyEffectImmediate(CardEffectContext effectContext, PreviewContext previewContext)
        {
            if(previewContext == null)
            {
                foreach (var target in effectContext.targets.targets)
                {
                    if (target.character != null && target.character.TryGetComponent<LocomotionComponent>(out var locomotionComponent))
                    {
                        if (locomotionComponent.IsMoving())
                        {
                            locomotionComponent.CancelPauseOnCell(target.cell);
                        }
                    }
                }
            }
        }
    }
}
