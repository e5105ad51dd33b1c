/*
 * Checks the context's weapon against a configured category filter, the same way for effect and
 * target checks. With no weapon the condition fails.
 */
using System;
using CardEngine.CardEffect;
using CardEngine.CardTarget;
using EVROLIN;
using UnityEngine;
namespace CardEngine.CardCondition
{
    [Serializable]
    public class CardUserMatchWeaponFilter : BaseCondition, IEffectCondition, ITargetCondition
    {
        [SerializeField]
        private HeroWeapon.CategoryFlags weaponFilter;

        public bool IsFullfill(CardEffectContext effectContext)
        {
            return IsFullfillCommon(effectContext);
        }

        public bool IsFullfillForTarget(CardTargetContext targetContext, Target target)
        {
            return IsFullfillCommon(targetContext);
        }

        private bool IsFullfillCommon(CardEffectContextBase context)
        {
            return context.Weapon != null && context.Weapon.MatchFilter(weaponFilter);
        }
    }
}
