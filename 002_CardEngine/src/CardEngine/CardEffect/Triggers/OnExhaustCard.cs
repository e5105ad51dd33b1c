/*
 * Pooled payload naming the card that was exhausted.
 */
using EVROLIN;

namespace CardEngine.CardEffect.Triggers
{
    public class OnExhaustCard : CardEffectTriggerBase
    {
        #region Constructor

        /// <summary>
        /// Needed by TriggerPool, which creates instances through Activator.CreateInstance.
        /// </summary>
        public OnExhaustCard()
        {

        }
        #endregion

        public OnExhaustCard Init(CardInstance cardExhausted)
        {
            CardExhausted = cardExhausted;
            return this;
        }
        
        /// <summary>
        /// Only the card reference needs clearing when the pool takes the instance back.
        /// </summary>
        public override void ResetCore()
        {
            base.ResetCore();
            CardExhausted = null;
        }

        public CardInstance CardExhausted { get; private set; }
    }
}
