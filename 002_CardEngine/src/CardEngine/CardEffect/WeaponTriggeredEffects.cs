/*
 * Groups triggered effects attached to a weapon, exposing the weapon as Self and its owner as
 * Owner to expressions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EVROLIN;
using CardEngine.CardEffect.Triggers;
using ExpressionEngine;
using UnityEngine.Localization;
using Object = UnityEngine.Object;


namespace CardEngine.CardEffect
{
    [Serializable]
    public class WeaponTriggeredEffects : TriggeredEffects
    {
        public override void CollectAdditionalVariables(Dictionary<string, IAdditionalVariableInfo> additionalVariables)
        {
            base.CollectAdditionalVariables(additionalVariables);

            // Both names go through Dictionary.Add, which throws if the base call already
            // registered either key.
            additionalVariables.Add("Self",
                new ExpressionEngine.AdditionalVariablesHolder(typeof(IWeapon)));
            additionalVariables.Add("Owner",
                new ExpressionEngine.AdditionalVariablesHolder(typeof(ICharacter)));
        }
    }
}
