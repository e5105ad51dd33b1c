/*
 * Groups triggered effects bound to a character, carries their UI display data, and exposes the
 * character to expressions as Self. PrepareSmartStringArgs runs every effect once in an immediate,
 * preview-only context so each can write its text arguments into the caller's dictionary, then
 * releases that context.
 */
using System.Collections.Generic;
using UnityEngine;
using EVROLIN;
using System;
using CardEngine.CardEffect.Triggers;
using ExpressionEngine;
using UnityEngine.Localization;

namespace CardEngine.CardEffect
{
    [Serializable]
    public class CharacterTriggeredEffects : TriggeredEffects
    {
        public bool showInCharacterStatPanel;
        public Sprite effectIcon;
        public LocalizedString effectName;
        public LocalizedString effectDescription;
        
        public override void CollectAdditionalVariables(
            Dictionary<string, ExpressionEngine.IAdditionalVariableInfo> additionalVariables)
        {
            base.CollectAdditionalVariables(additionalVariables);
            // Dictionary.Add throws if the base call already registered a Self entry.
            additionalVariables.Add("Self",
                new ExpressionEngine.AdditionalVariablesHolder(typeof(ICharacter)));
        }

        /// <summary>
        /// For UI lazy presentation
        /// </summary>
        public void PrepareSmartStringArgs(Dictionary<string, string> args, PreviewCharacter cardUser, Battle.BattleManagerBase battleManager)
        {
            var data = CreateEmptyTriggerData();
            // Because immediate is true, effects such as CancelActionState and TriggerAnimation
            // skip their in-world actions, so only argument filling happens here.
            var context = CardEffectContext.CreateCharacterTriggeredEffectContext(cardUser, data, 
                battleManager, immediate: true, queueEffects: false);
            var preview = new PreviewContext(previewStatus: true, previewTooltipStatus: false, smartStringEffectContext: null,
                args: args);
            foreach (var effect in effects)
            {
                effect.ApplyEffectImmediate(context, preview);
            }

            CardEffectContext.ReleaseContext(context);
        }
    }
}
