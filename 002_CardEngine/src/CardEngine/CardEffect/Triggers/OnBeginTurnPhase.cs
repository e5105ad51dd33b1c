/*
 * Pooled payload naming the turn phase that is starting.
 */
using Battle;

namespace CardEngine.CardEffect.Triggers
{
    public class OnBeginTurnPhase : CardEffectTriggerBase
    {
        public TurnPhase TurnPhase { get; private set; }
        public OnBeginTurnPhase Init(TurnPhase turnPhase)
        {
            TurnPhase = turnPhase;
            return this;
        }

        public override void ResetCore()
        {
            base.ResetCore();
            // A released instance falls back to BeginTurn instead of keeping the phase it last
            // carried.
            TurnPhase = TurnPhase.BeginTurn;
        }
    }
}
