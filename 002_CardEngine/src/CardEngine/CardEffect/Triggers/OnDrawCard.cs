/*
 * Pooled payload for a drawn card, with a flag telling whether it was a turn draw.
 */
namespace CardEngine.CardEffect.Triggers
{
    public class OnDrawCard : CardEffectTriggerBase
    {
        #region Constructor

        /// <summary>
        /// TriggerPool builds new instances through Activator.CreateInstance, which uses this
        /// parameterless constructor.
        /// </summary>
        public OnDrawCard()
        {
        }
        #endregion

        public OnDrawCard Init(CardInstance cardDrawn, bool turnDraw)
        {
            TurnDraw = turnDraw;
            CardDrawn = cardDrawn;
            return this;
        }
        
        public override void ResetCore()
        { 
            base.ResetCore();
            CardDrawn = null;
        }

        public bool TurnDraw { get; private set; }

        public CardInstance CardDrawn { get; private set; }
    }
}
