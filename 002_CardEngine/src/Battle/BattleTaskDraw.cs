/*
 * Draws cards at turn start until the hand reaches the per-turn draw attribute read from the
 * battle manager, then waits until card tweening ends before the task finishes.
 */
using CardEngine;
using Cysharp.Threading.Tasks;
using GameplayAttributes;
using UnityEngine;

namespace Battle
{
    public class BattleTaskDraw: BattleTask
    {
        public BattleTaskDraw(TurnPhase turnPhase, BattleManager battleManager) : base(turnPhase, battleManager) {}
        
        protected override async UniTask Task(System.Threading.CancellationToken cancellationToken)
        {
            int drawPerTurn = BattleManager.GetComponent<AttributesComponent>()
                                       .GetCurrentValue(GlobalSettings.GameplayAttributes.turnDraw);
            
            int handLength = 0;
            foreach (CardInstance card in BattleManager.CardsManager.EnumerateCardInHands())
            {
                // Surplus cards are left out of the count, so they do not reduce the number drawn.
                if (!card.Surplus)
                    handLength++;
            }
            // With a turn draw of 5 and 3 counted cards, 2 are drawn; a fuller hand clamps to 0
            // rather than a negative count.
            int cardsToDraw = Mathf.Max(0,drawPerTurn-handLength);
            await BattleManager.CardsManager.DrawCards(cardsToDraw,default,true,null,cancellationToken);
            await UniTask.WaitWhile(() => BattleManager.CardsManager.IsTweening(), PlayerLoopTiming.Update, cancellationToken, false);
        }
    }
}
