/*
 * Pooled payload for a character gaining armor, naming the receiver, the giver and the amount.
 */
using EVROLIN;

namespace CardEngine.CardEffect.Triggers
{
    public class OnCharacterReceivedArmor : CardEffectTriggerBase
    {
        public ICharacter Character { get; private set; }
        public ICharacter ArmorGiver { get; private set; }
        public int Armor { get; private set; }
        /// <summary>
        /// Stores the values unchanged and returns this for chaining.
        /// </summary>
        public OnCharacterReceivedArmor Init(
            ICharacter character,
            ICharacter armorGiver,
            int armor)
        {
            Character = character;
            ArmorGiver = armorGiver;
            Armor = armor;
            return this;
        }
        /// <summary>
        /// Resets the amount to 0 and both characters to null for reuse.
        /// </summary>
        public override void ResetCore()
        {
            base.ResetCore();
            Character = null;
            Armor = 0;
            ArmorGiver = null;
        }
    }
}
