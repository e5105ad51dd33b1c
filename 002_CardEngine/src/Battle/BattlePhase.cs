/*
 * Defines the turn phases of a battle as objects with three public entry points, StartPhase,
 * UpdatePhase and EndPhase, each of which runs a protected hook that subclasses override. Every
 * subclass ends itself by calling battleManager.RequestEndPhase with itself once its own condition
 * holds, and until then it rechecks on every update. Most phases wait on another system: the cards
 * manager finishing a draw or its tweens, the battle brain finishing its computation, or heroes
 * stopping their movement. EnemiesPhase steps through the brain's play order one monster at a
 * time. It lets moves overlap but holds the next monster back while actions, side effects or
 * reactions are still pending.
 */
using EVROLIN;
using UnityEngine;
using UnityEngine.Events;

namespace Battle
{
    public abstract class BattlePhase
    {
        /// <summary>
        /// Invoked after OnPhaseStart has run, so listeners see the state the hook set up; in
        /// UpdateStatusPhase the end of the phase has already been requested by then.
        /// </summary>
        public UnityEvent onPhaseStartEvent =new UnityEvent();
        public UnityEvent onPhaseEndEvent =new UnityEvent();
        
        protected BattlePhase(BattleManager battleManager)
        {
            this.battleManager = battleManager;
            // Looked up on the manager's own GameObject; Unity's GetComponent gives null when none
            // is attached. DrawPhase reads the per-turn draw count from it.
            battleAttributes = battleManager.GetComponent<GameplayAttributes.AttributesComponent>();
        }

        public void StartPhase()
        {
            OnPhaseStart();
            onPhaseStartEvent.Invoke();
        }

        public void EndPhase()
        {
            OnPhaseEnd();
            onPhaseEndEvent.Invoke();
        }

        public void UpdatePhase()
        {
            OnUpdate();
        }
        
        protected virtual void OnPhaseStart()
        {
        }

        protected virtual void OnPhaseEnd()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        protected readonly BattleManager battleManager;
        protected readonly GameplayAttributes.AttributesComponent battleAttributes;
    }

    public class BeginTurnPhase : BattlePhase
    {
        public BeginTurnPhase(BattleManager battleManager) : base(battleManager)
        {
        }

        /// <summary>
        /// Ends the phase on the first update where the cards manager reports it is not busy.
        /// </summary>
        protected override void OnUpdate()
        {
            base.OnUpdate();
            
            if (battleManager.CardsManager.IsBusy() is false)
            {
                battleManager.RequestEndPhase(this);
            }
        }
    }

    public class DrawPhase : BattlePhase
    {
        public DrawPhase(BattleManager battleManager) : base(battleManager)
        {
        }

        protected override void OnPhaseStart()
        {
            // The count is the attribute's current value, so anything that changes turnDraw
            // changes how many cards are drawn this turn.
            var drawCounts =battleAttributes.GetCurrentValue(GlobalSettings.GameplayAttributes.turnDraw);
            battleManager.CardsManager.DrawCards(drawCounts);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            
            // Waits for the card tweens to stop rather than for the draw call, so the phase lasts
            // until the draw animations are done.
            if (battleManager.CardsManager.IsTweening() is false)
            {
                battleManager.RequestEndPhase(this);
            }
        }
    }

    public class EnemiesPhase : BattlePhase
    {
        public EnemiesPhase(BattleManager battleManager) : base(battleManager)
        {
        }

        public Monster CurrentEnemy
        {
            get
            {
                return currentEnemyToUpdate;
            }
        }
        
        protected override void OnPhaseStart()
        {
            // nextEnemyToUpdate is cleared here because ResetCurrentEnemy leaves it alone.
            currentEnemyIndex =0;
            nextEnemyToUpdate =null;
            ResetCurrentEnemy();
        }

        /// <summary>
        /// Clears the per-monster state before the next monster starts, so the half-second timer
        /// and the latched reaction flag both count from zero again.
        /// </summary>
        private void ResetCurrentEnemy()
        {
            currentEnemyToUpdate =null;
            timeSpentInEnemyTurn =0;
            hasPendingReactionThisTurn =false;
        }

        protected override void OnUpdate()
        {
            bool HasSideEffect(Monster monster)
            {
                // A monster with a queued NextAction counts as one whose turn affects others, so
                // its turn must not overlap with moves still in progress.
                return monster.NextAction !=null;
            }
            
            bool CanProcessToNextMonster(Monster currentMonster, Monster nextMonster)
            {
                // Each monster gets at least half a second before the next one starts, even if its
                // state already allows moving on.
                if (timeSpentInEnemyTurn > 0.5f && CanProcessToNextMonsterInternal(currentMonster, nextMonster))
                {
                    if (nextMonster !=null && HasSideEffect(nextMonster))
                    {
                        // When the next monster will act, every monster from the start of
                        // playOrder up to and including the current one must be Idle or waiting
                        // for its action animation. Any one still moving or playing an effect
                        // keeps the next monster waiting.
                        foreach (var monster in battleManager.BattleBrain.playOrder)
                        {
                            if (monster.PlayTurnState !=Monster.MonsterTurnState.Idle &&
                                monster.PlayTurnState !=Monster.MonsterTurnState.WaitingForActionAnimation)
                            {
                                return false;
                            }

                            if (monster ==currentMonster)
                            {
                                break;
                            }
                        }
                    }
                    return true;
                }
                
                return false;
            }

            bool CanProcessToNextMonsterInternal(Monster currentMonster, Monster nextMonster)
            {
                // Idle and WaitingForActionAnimation allow moving on unless a reaction is pending
                // on this frame. PlayingActionEffect blocks, and any unlisted state blocks. Moving
                // allows overlap only when no reaction has been seen during this monster's turn
                // and neither monster has a NextAction.
                switch (currentMonster.PlayTurnState)
                {
                    case Monster.MonsterTurnState.Idle:
                    case Monster.MonsterTurnState.WaitingForActionAnimation:
                    {
                        if (hasPendingReaction)
                        {
                            return false;
                        }
                        
                        return true;
                    }

                    case Monster.MonsterTurnState.PlayingActionEffect:
                    {
                        return false;
                    }

                    case Monster.MonsterTurnState.Moving:
                    {
                        // If a pending reaction happen, wait before continue
                        if (hasPendingReactionThisTurn)
                        {
                            return false;
                        }
                        
                        if (HasSideEffect(currentMonster))
                        {
                            return false;
                        }
                        
                        if (nextMonster !=null && HasSideEffect(nextMonster))
                        {
                            return false;
                        }

                        return true;
                    }
                }

                return false;
            }
            
            // Time adds up even while the brain is computing, so the half second may already have
            // passed when computation ends.
            timeSpentInEnemyTurn +=Time.deltaTime;
            
            if (battleManager.BattleBrain.IsComputing() is false)
            {
                CheckForPendingReaction();
                
                if (currentEnemyToUpdate ==null)
                {
                    // All monsters have been started, but the phase ends only once every one of
                    // them is back to Idle, so the last moves and actions finish inside this
                    // phase.
                    if (currentEnemyIndex >= battleManager.BattleBrain.playOrder.Count)
                    {
                        foreach (var Monster in battleManager.BattleBrain.playOrder)
                        {
                            if (Monster.PlayTurnState !=Monster.MonsterTurnState.Idle)
                            {
                                return;
                            }
                        }
                        
                        battleManager.RequestEndPhase(this);
                        return;
                    }

                    // PlayTurn runs once per index; later frames take the else branch until this
                    // monster may hand over.
                    currentEnemyToUpdate =battleManager.BattleBrain.playOrder[currentEnemyIndex];
                    // Find next
                    if (currentEnemyIndex < battleManager.BattleBrain.playOrder.Count-1)
                    {
                        nextEnemyToUpdate =battleManager.BattleBrain.playOrder[currentEnemyIndex+1];
                    }
                    
                    currentEnemyToUpdate.PlayTurn();
                }
                else
                {
                    if (CanProcessToNextMonster(currentEnemyToUpdate, nextEnemyToUpdate))
                    {
                        // With no current monster, the next frame picks playOrder at the new
                        // index, or finishes the phase if the index has passed the end.
                        ResetCurrentEnemy();
                        currentEnemyIndex++;
                    }
                }
            }
        }

        private void CheckForPendingReaction()
        {
            // hasPendingReaction reflects only this frame. hasPendingReactionThisTurn latches true
            // once set and stays so until ResetCurrentEnemy, so a reaction seen earlier keeps a
            // moving monster from handing over.
            hasPendingReaction =battleManager.HasPendingReactions();
            if (hasPendingReactionThisTurn == false)
            {
                hasPendingReactionThisTurn =hasPendingReaction;
            }
        }

        protected override void OnPhaseEnd()
        {
        }

        private int currentEnemyIndex;
        private float timeSpentInEnemyTurn;
        private Monster currentEnemyToUpdate;
        private Monster nextEnemyToUpdate;
        private bool hasPendingReactionThisTurn;
        private bool hasPendingReaction;
    }

    public class FinalizeHeroTurnPhase : BattlePhase
    {
        public FinalizeHeroTurnPhase(BattleManager battleManager) : base(battleManager)
        {
        }

        protected override void OnPhaseStart()
        {
        }

        protected override void OnPhaseEnd()
        {
        }

        protected override void OnUpdate()
        {
            // Heroes without a LocomotionComponent count as not moving.
            var hasHeroMoving = false;
            foreach (var hero in battleManager.CharactersManager.Heroes)
            {
                if (hero.TryGetComponent<LocomotionComponent>(out var locomotionComponent))
                {
                    if (locomotionComponent.IsMoving())
                    {
                        hasHeroMoving = true;
                        break;
                    }
                }
            }

            if (hasHeroMoving is false &&
                battleManager.BattleBrain.IsComputing() is false)
            {
                battleManager.RequestEndPhase(this);
            }
        }
    }

    /// <summary>
    /// Overrides no OnUpdate and never calls RequestEndPhase itself.
    /// </summary>
    public class HeroesPhase : BattlePhase
    {
        public HeroesPhase(BattleManager battleManager) : base(battleManager)
        {
        }

        protected override void OnPhaseStart()
        {
        }

        protected override void OnPhaseEnd()
        {
            
        }
    }

    public class UpdateStatusPhase : BattlePhase
    {
        public UpdateStatusPhase(BattleManager battleManager) : base(battleManager)
        {
        }

        protected override void OnPhaseStart()
        {
            // Requests its own end during StartPhase, before onPhaseStartEvent is invoked; the
            // class has no per-frame logic.
            battleManager.RequestEndPhase(this);
        }

        protected override void OnPhaseEnd()
        {
        }
    }
}
