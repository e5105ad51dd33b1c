/*
 * Runs the heroes' turn: it snaps every hero that has a locomotion component to its cell and
 * clears the end-turn flag, then reports running until RequestEndTurn is called.
 */
using Cysharp.Threading.Tasks;
using EVROLIN;
using EVROLIN.Navigation;
using UnityEngine;

namespace Battle
{
    public class BattleTaskHeroesTurn : BattleTask
    {
        private bool endTurnRequested;
        public BattleTaskHeroesTurn(TurnPhase turnPhase, BattleManager battleManager) : base(turnPhase, battleManager) {}

        protected override UniTask Task(System.Threading.CancellationToken cancellationToken)
        {
            //Snapping Characters to current cell
            foreach (ICharacter entity in BattleManager.BattleHeroes)
            {
                if (entity.TryGetComponent<LocomotionComponent>(out var locomotion))
                {
                    locomotion.SnapToCell(default);
                }
            }
            // The flag is cleared on each start, so a request from an earlier turn cannot end this
            // one.
            endTurnRequested = false;
            return UniTask.CompletedTask;
        }

        public void RequestEndTurn()
        {
            endTurnRequested = true;
        }

        public override bool IsRunning()
        {
            // Running lasts while the base task runs or no end has been requested.
            return base.IsRunning() || !endTurnRequested;
        }
    }
}
