/*
 * Ends the turn by discarding the ephemeral cards in hand and waiting for that to finish, then
 * adding one turn to the turns-in-hand count of each card that is still in hand.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using CardEngine;

namespace Battle
{
    public class EndTurnPhase : BattleTask
    {
        public EndTurnPhase(TurnPhase turnPhase, BattleManager battleManager) : base(turnPhase, battleManager) { }

        protected override async UniTask Task(CancellationToken cancellationToken)
        {
            await BattleManager.CardsManagerBase.DiscardEphemeralCardsInHand(cancellationToken);

            foreach (CardInstance card in BattleManager.CardsManager.EnumerateCardInHands())
            {
                card.IncrementTurnsInHand();
            }
        }
    }
}
