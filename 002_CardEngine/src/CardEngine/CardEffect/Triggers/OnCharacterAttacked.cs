/*
 * Pooled payload for a character being attacked, holding the damage context and the intended
 * damage as a separate integer.
 */
using EVROLIN;

namespace CardEngine.CardEffect.Triggers
{
    public class OnCharacterAttacked : CardEffectTriggerBase
    {
        public ICharacter Character { get; private set; }
        public DamageContext DamageContext { get; private set; }
        public int DamageIntended {get; private set; }
        /// <summary>
        /// Stores the three values as given and returns this for chaining after acquisition.
        /// </summary>
        public OnCharacterAttacked Init(
            ICharacter character,
            DamageContext damageContext, 
            int damageIntended)
        {
            Character = character;
            DamageContext = damageContext;
            DamageIntended = damageIntended;
            return this;
        }
        public override void ResetCore()
        {
            base.ResetCore();
            Character = null;
            // The damage context goes back to its default value and the intended damage to 0
            // before reuse.
            DamageContext = default;
            DamageIntended = 0;
        }
    }
}
