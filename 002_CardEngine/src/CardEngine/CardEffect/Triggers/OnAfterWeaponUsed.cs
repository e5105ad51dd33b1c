/*
 * Pooled payload raised after a weapon is used, naming the weapon, its owner and whether it was
 * used to attack or defend.
 */
using EVROLIN;

namespace CardEngine.CardEffect.Triggers
{
    public class OnAfterWeaponUsed : CardEffectTriggerBase
    {
        public IWeapon Weapon { get; private set; }
        public ICharacter Owner { get; private set; }
        public bool UsedForAttack { get; private set; }
        public bool UsedForDefend { get; private set; }
        /// <summary>
        /// Returns this, so a pooled instance can be acquired and filled in one expression; both
        /// flags default to false.
        /// </summary>
        public OnAfterWeaponUsed Init(IWeapon weapon, ICharacter owner, bool usedForAttack = false, bool usedForDefend = false)
        {
            Weapon = weapon;
            Owner = owner;
            UsedForAttack = usedForAttack;
            UsedForDefend = usedForDefend;
            return this;
        }
        /// <summary>
        /// Clears every field so a reused instance carries nothing over from its previous trigger.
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
