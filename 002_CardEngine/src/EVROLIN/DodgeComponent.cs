/*
 * Applies a dodge roll to incoming damage. The chance is read from the owner's dodgeChance
 * attribute. A successful roll invokes onDodge and cancels the damage by returning 0; otherwise
 * the full damageValue is returned.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using GameplayAttributes;
using GameplayAttributes.Modifiers;

namespace EVROLIN
{
    //--------------------------------------------------------------------------------------------------
    public class DodgeComponent : MonoBehaviour, IDodgeComponent
    {
        AttributesComponent attributesComponent;

        /// <summary>
        /// The AttributesComponent must be on the same GameObject; it is read on every roll.
        /// </summary>
        void Awake()
        {
            attributesComponent = GetComponent<AttributesComponent>();
        }

        readonly System.Random random = new();

        public int TryDodgeDamage(DamageContext damageContext)
        {
            var dodgeChance = attributesComponent.GetCurrentValue(GlobalSettings.GameplayAttributes.dodgeChance);

            if (Helpers.Random.Chances(random, dodgeChance))
            {
                onDodge.Invoke();
                return 0;
            }
            else
            {
                return damageContext.damageValue;
            }
        }

        public UnityEvent onDodge = new();
    }
}
