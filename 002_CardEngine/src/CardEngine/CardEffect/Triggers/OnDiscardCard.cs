/*
 * Pooled payload naming a discarded card and the kind of discard.
 */
using EVROLIN;

namespace CardEngine.CardEffect.Triggers
{
    public class OnDiscardCard : CardEffectTriggerBase
    {
        /// <summary>
        /// Sets both properties and returns this for chaining.
        /// </summary>
        public OnDiscardCard Init(CardInstance cardDiscarded, DiscardType discardType)
        {
            CardDiscarded = cardDiscarded;
            this.DiscardType = discardType;
            return this;
        }

        public override void ResetCore()
        {
            base.ResetCore();
            CardDiscarded = null;
            // ActiveDiscard is the value a released instance holds until Init sets it again.
            DiscardType = DiscardType.ActiveDiscard;
        }
        
        public CardInstance CardDiscarded { get; private set; }
        public DiscardType DiscardType { get; private set; }
    }
}
