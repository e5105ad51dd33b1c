/*
 * Pooled payload for damage taken by a character, with the damage context and whether the hit is
 * lethal.
 */
using EVROLIN;

namespace CardEngine.CardEffect.Triggers
{
    public class OnCharacterTakeDamage : CardEffectTriggerBase
    {
        public ICharacter Character { get; private set; }
        public DamageContext DamageContext { get; private set; }
        public bool IsLethal { get; private set; }
        /// <summary>
        /// The caller decides isLethal; this class only stores it.
        /// </summary>
        public OnCharacterTakeDamage Init(ICharacter character ,DamageContext damageContext, bool isLethal)
        {
            Character = character;
            DamageContext = damageContext;
            IsLethal = isLethal;
            return this;
        }
        /// <summary>
        /// Clears the character and the damage context when the pool takes the instance back.
        /// </summary>
        public override void ResetCore()
        {
            base.ResetCore();
            Character = null;
            DamageContext = default;
        }
    }
}
