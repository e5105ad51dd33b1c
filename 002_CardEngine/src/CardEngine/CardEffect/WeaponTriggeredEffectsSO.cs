/*
 * Asset wrapper that holds one WeaponTriggeredEffects set so it can be saved and shared as a
 * ScriptableObject.
 */
using System;
using UnityEngine;
using EVROLIN;
using CardEngine;
using CardEngine.CardEffect.Triggers;
using UnityEngine.Localization;

namespace CardEngine.CardEffect
{
    [Serializable]
    public class WeaponTriggeredEffectsSO : ScriptableObject
    {
        public WeaponTriggeredEffects triggeredEffects;
    }
}
