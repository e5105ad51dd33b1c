/*
 * Kills the card user outright, then runs triggered effects for a lethal damage event and after
 * that for a death event, awaiting each in turn. Both triggers share one damage context whose
 * amount is the user's current life. Triggered effects get the preview context only when it asks
 * for effect previews, and null otherwise.
 */
using Cysharp.Threading.Tasks;
using EVROLIN;
using GameplayAttributes;
using System.Threading;
using UnityEngine;

namespace CardEngine.CardEffect
{
    [System.Serializable]
    public class KillCardUser : CardEffectBase, IMonsterEffect
    {
        public override bool SupportPreview => true;

        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken = default)
        {
            // The damage equals the remaining life: a user at 7 life produces a 7-point lethal
            // damage context.
            var damageContext = new DamageContext(effectContext.CardUser.LifeComponent.Life, effectContext.CardUser, null, default);
            effectContext.CardUser.LifeComponent.Kill(damageContext);

            PreviewContext triggerPreviewContext = null;
            if(previewContext != null && previewContext.PreviewEffect)
            {
                triggerPreviewContext = previewContext;
            }

            // Take-damage effects run to completion before the die trigger is even acquired.
            var takeDamageTrigger = Triggers.TriggerPool.Acquire<Triggers.OnCharacterTakeDamage>().Init(effectContext.CardUser, damageContext, isLethal: true);
            try
            {
                await effectContext.BattleManager.ApplyTriggeredEffects(takeDamageTrigger, effectContext, cancellationToken, triggerPreviewContext);
            }
            finally
            {
                // Each trigger is released only after its effects finish awaiting, since those
                // effects may still read it, and also when they throw or are cancelled.
                Triggers.TriggerPool.Release(takeDamageTrigger);
            }

            var dieTrigger = Triggers.TriggerPool.Acquire<Triggers.OnCharacterDie>().Init(effectContext.CardUser, damageContext);
            try
            {
                await effectContext.BattleManager.ApplyTriggeredEffects(dieTrigger, effectContext, cancellationToken, triggerPreviewContext);
            }
            finally
            {
                Triggers.TriggerPool.Release(dieTrigger);
            }
        }
    }
}
