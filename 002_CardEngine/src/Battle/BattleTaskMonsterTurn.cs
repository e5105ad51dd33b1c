/*
 * Runs the monsters' turn. It waits for the battle brain to finish computing, then walks its play
 * order: each monster plays its turn, and after a half-second pause a moving monster fires
 * OnMonsterMove triggers. The loop holds on each monster until CanProcessToNextMonster allows the
 * next one. CurrentEnemy exposes the monster being handled and is null between monsters. The task
 * ends only once every monster in the battle is idle.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using CardEngine.CardEffect.Triggers;
using EVROLIN;

namespace Battle
{
    public class BattleTaskMonsterTurn : BattleTask
    {
        private Monster currentEnemyToUpdate;

        public BattleTaskMonsterTurn(TurnPhase turnPhase, BattleManager battleManager) : base(turnPhase, battleManager) { }

        public Monster CurrentEnemy => currentEnemyToUpdate;

        private void ResetCurrentEnemy() { currentEnemyToUpdate = null; }

        /// <summary>
        /// A monster counts as having a side effect while it still holds a pending next action.
        /// </summary>
        private bool HasSideEffect(Monster monster) => monster.NextAction != null;

        private bool CanProcessToNextMonster(Monster currentMonster, Monster nextMonster)
        {
            // Idle or waiting for an animation frees the next monster, and playing an action
            // effect blocks it. A moving monster blocks it while either monster has a pending
            // action, and any other state also blocks.
            bool CanProcessToNextMonsterInternal(Monster prev, Monster next)
            {
                switch (prev.PlayTurnState)
                {
                    case Monster.MonsterTurnState.Idle:
                    case Monster.MonsterTurnState.WaitingForActionAnimation:
                        return true;
                    case Monster.MonsterTurnState.PlayingActionEffect:
                        return false;
                    case Monster.MonsterTurnState.Moving:
                        // Check for side effects
                        if (HasSideEffect(prev)) return false;
                        if (next != null && HasSideEffect(next)) return false;
                        return true;
                    default:
                        return false;
                }
            }

            if (CanProcessToNextMonsterInternal(currentMonster, nextMonster))
            {
                // If the next monster has a pending action, every monster in play order up to and
                // including the current one must be idle or waiting for an animation, or the gate
                // stays shut.
                if (nextMonster != null && HasSideEffect(nextMonster))
                {
                    foreach (var m in BattleManager.BattleBrain.playOrder)
                    {
                        if (m.PlayTurnState != Monster.MonsterTurnState.Idle && m.PlayTurnState != Monster.MonsterTurnState.WaitingForActionAnimation) return false;
                        if (m == currentMonster) break;
                    }
                }
                return true;
            }
            return false;
        }

        private bool AreAllMonstersIdle()
        {
            foreach (var character in BattleManager.BattleMonsters)
            {
                if (character is Monster monster && monster.PlayTurnState != Monster.MonsterTurnState.Idle) return false;
            }
            return true;
        }

        protected override async UniTask Task(CancellationToken cancellationToken)
        {
            // The play order is read only after the brain has stopped computing.
            await UniTask.WaitWhile(() => BattleManager.BattleBrain.IsComputing(), cancellationToken: cancellationToken);
            ResetCurrentEnemy();

            for (int i = 0; i < BattleManager.BattleBrain.playOrder.Count; i++)
            {
                currentEnemyToUpdate = BattleManager.BattleBrain.playOrder[i];
                Monster nextEnemyToUpdate = null;
                // The last monster gets a null next monster, so in the Moving case only its own
                // pending action is checked.
                if (i < BattleManager.BattleBrain.playOrder.Count - 1) nextEnemyToUpdate = BattleManager.BattleBrain.playOrder[i + 1];

                currentEnemyToUpdate.PlayTurn();
                await UniTask.WaitForSeconds(0.5f, cancellationToken: cancellationToken);

                // Only a monster still moving after the pause fires the move trigger, which
                // carries its movement trajectory.
                if (currentEnemyToUpdate.PlayTurnState == Monster.MonsterTurnState.Moving)
                {
                    var triggerData = TriggerPool.Acquire<OnMonsterMove>()
                    .Init(currentEnemyToUpdate, currentEnemyToUpdate.GetComponent<LocomotionComponent>().GetMovementTrajectory());
                    
                    try
                    {
                        await BattleManager.ApplyTriggeredEffects(triggerData, cancellationToken: cancellationToken);
                    }
                    finally
                    {
                        // The pooled trigger is released once all triggered effects have been
                        // awaited, or the wait was cancelled or threw.
                        TriggerPool.Release(triggerData);
                    }
                }

                // UniTask polls this condition every frame until it holds or the token is
                // cancelled.
                await UniTask.WaitUntil(() => CanProcessToNextMonster(currentEnemyToUpdate, nextEnemyToUpdate), cancellationToken: cancellationToken);
                ResetCurrentEnemy();
            }

            // Characters that are not monsters are skipped, so the turn can end whatever state
            // they are in.
            await UniTask.WaitUntil(() => AreAllMonstersIdle(), cancellationToken: cancellationToken);
        }
    }
}
