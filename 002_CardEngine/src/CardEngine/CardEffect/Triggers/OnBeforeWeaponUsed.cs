/*
 * Pooled payload raised before a weapon is used, with the same fields as OnAfterWeaponUsed:
 * weapon, owner, and the attack and defend flags.
 */
using EVROLIN;

namespace CardEngine.CardEffect.Triggers
{
    public class OnBeforeWeaponUsed : CardEffectTriggerBase
    {
        public IWeapon Weapon { get; private set; }
        public ICharacter Owner { get; private set; }
        public bool UsedForAttack { get; private set; }
        public bool UsedForDefend { get; private set; }
        /// <summary>
        /// Fluent setter used right after TriggerPool.Acquire; flags that are left out stay false.
        /// </summary>
        public OnBeforeWeaponUsed Init(IWeapon weapon, ICharacter owner, bool usedForAttack = false, bool usedForDefend = false)
        {
            Weapon = weapon;
            Owner = owner;
            UsedForAttack = usedForAttack;
            UsedForDefend = usedForDefend;
            return this;
        }
        /// <summary>
        /// Run by the pool on release, setting every property back to null or false.
        /// </summary>
        public override void ResetCore()
        {
            base.ResetCore();
            Weapon = null;
            Owner = null;
            UsedForAttack = false;
            UsedForDefend = false;
        }
    }
}
