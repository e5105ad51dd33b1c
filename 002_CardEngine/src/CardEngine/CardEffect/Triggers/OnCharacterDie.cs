/*
 * Pooled payload for a character's death, holding the character and the damage context passed in.
 */
using EVROLIN;

namespace CardEngine.CardEffect.Triggers
{
    public class OnCharacterDie : CardEffectTriggerBase
    {
        public ICharacter Character { get; private set; }
        public DamageContext DamageContext { get; private set; }
        /// <summary>
        /// Returns this, so the payload can be filled in the same expression that acquires it.
        /// </summary>
        public OnCharacterDie Init(ICharacter character ,DamageContext damageContext)
        {
            Character = character;
            DamageContext = damageContext;
            return this;
        }
        /// <summary>
        /// Clears the character and the damage context before the pool reuses the instance.
        /// </summary>
        public override void ResetCore()
        {
            base.ResetCore();
            Character = null;
            DamageContext = default;
        }
    }
}
