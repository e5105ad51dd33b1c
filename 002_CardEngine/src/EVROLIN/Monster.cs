using System.Collections.Generic;
using CardEngine;
using CardEngine.CardEffect;
using CardEngine.CardTarget;
using Cysharp.Threading.Tasks;
using EVROLIN.Navigation;
using UnityEngine;

namespace EVROLIN
{
    /// <summary>
    /// A character of the enemy side. On its turn it plays its next action, a card of its own: on
    /// the nearest hero it may aim at, after walking toward that hero when it is out of reach.
    /// </summary>
    public class Monster : Character
    {
        public enum MonsterTurnState
        {
            Idle,
            Moving,
            PlayingActionEffect,
            WaitingForActionAnimation
        }

        /// <summary>
        /// A card whose effects are monster effects, and whose target kind is a monster target.
        /// </summary>
        [SerializeField] private CardDescriptor nextAction;
        [SerializeField] private List<CharacterTriggeredEffects> triggeredEffects = new List<CharacterTriggeredEffects>();

        public CardDescriptor NextAction => nextAction;

        public IReadOnlyList<CharacterTriggeredEffects> TriggeredEffects => triggeredEffects;

        public MonsterTurnState PlayTurnState { get; private set; }

        public override bool MatchFilter(CharacterFilter filter) => (filter & CharacterFilter.Monster) != 0;

        public void PlayTurn()
        {
            PlayNextAction().Forget();
        }

        private async UniTask PlayNextAction()
        {
            if (nextAction == null)
            {
                return;
            }
            Battle.BattleManager battleManager = GameManagers.GetManager<Battle.BattleManager>();
            CardLogic action = new CardLogic(nextAction);
            if (!action.CanBeUsedBy(this, battleManager))
            {
                return;
            }

            TargetList targets = null;
            if (nextAction.CardTarget is IMonsterTarget monsterTarget && nextAction.CardTarget.GetTargetType() != TargetType.NoTarget)
            {
                CardTargetContext targetContext = CardTargetContext.Create(action, this, battleManager);
                ICharacter hero = FindNearestHero(monsterTarget, targetContext, battleManager);
                if (hero != null && !monsterTarget.CanPlayCardOnTarget(targetContext, hero) && this.CanMove())
                {
                    await MoveToward(hero, monsterTarget, targetContext.Weapon);
                }
                if (hero != null && monsterTarget.CanPlayCardOnTarget(targetContext, hero))
                {
                    targets = new TargetList(new Target(hero));
                }
                CardTargetContext.ReleaseContext(targetContext);
                if (targets == null)
                {
                    return;
                }
            }

            PlayTurnState = MonsterTurnState.PlayingActionEffect;
            await action.Play(this, targets, battleManager);
            PlayTurnState = MonsterTurnState.Idle;
        }

        private ICharacter FindNearestHero(IMonsterTarget monsterTarget, CardTargetContext targetContext, Battle.BattleManager battleManager)
        {
            ICharacter nearestHero = null;
            float nearestDistance = float.MaxValue;
            foreach (ICharacter hero in battleManager.BattleHeroes)
            {
                if (!monsterTarget.IsCandidateNeverValid(targetContext, hero))
                {
                    // A hero the monster cannot walk into reach of comes after every hero it can.
                    List<NavigationNode> path = FindPathIntoReach(hero, monsterTarget, targetContext.Weapon);
                    float distance = path != null ? path.Count : 1000f + NavigationAnchor.NavigationGridComponent.ComputeManhatanDistance(NavigationAnchor.CurrentCell, hero.NavigationAnchor.CurrentCell, DistanceUnit.Cells);
                    if (distance < nearestDistance)
                    {
                        nearestHero = hero;
                        nearestDistance = distance;
                    }
                }
            }
            return nearestHero;
        }

        /// <summary>
        /// The shortest way, around the cells the monster cannot enter, to a free cell from which
        /// the hero is in reach; null when there is none.
        /// </summary>
        private List<NavigationNode> FindPathIntoReach(ICharacter hero, IMonsterTarget monsterTarget, IWeapon weapon)
        {
            NavigationGridComponentBase grid = NavigationAnchor.NavigationGridComponent;
            NavigationNode start = NavigationAnchor.CurrentCell;
            List<NavigationNode> bestPath = null;
            foreach (NavigationNode cell in grid.FloodFill(start, new AnyStep(), navigationContext.WalkableFlags))
            {
                if (monsterTarget.QuickRangeCheck(cell, hero, weapon) && (cell == start || !cell.IsBlockedByAnAnchor()))
                {
                    List<NavigationNode> path = grid.FindPath(start, cell, navigationContext.WalkableFlags);
                    if (path != null && (bestPath == null || path.Count < bestPath.Count))
                    {
                        bestPath = path;
                    }
                }
            }
            return bestPath;
        }

        private class AnyStep : Navigation.AStar.ICanCrossPredicate
        {
            public bool Invoke(GridNodeID origin, GridNodeID destination) => true;
        }

        /// <summary>
        /// Walks the way into reach of the hero, at most movementRange cells, stopping on a free
        /// cell.
        /// </summary>
        private async UniTask MoveToward(ICharacter hero, IMonsterTarget monsterTarget, IWeapon weapon)
        {
            CellFlags walkableFlags = navigationContext.WalkableFlags;
            List<NavigationNode> path = FindPathIntoReach(hero, monsterTarget, weapon);
            if (path == null)
            {
                return;
            }

            int movementRange = AttributesComponent.GetCurrentValue(GlobalSettings.GameplayAttributes.movementRange);
            int lastStep = Mathf.Min(movementRange, path.Count - 1);
            while (lastStep > 0 && path[lastStep].IsBlockedByAnAnchor())
            {
                lastStep--;
            }
            if (lastStep == 0)
            {
                return;
            }

            LocomotionComponent locomotion = GetComponent<LocomotionComponent>();
            PlayTurnState = MonsterTurnState.Moving;
            locomotion.MoveTo(path[lastStep], walkableFlags, path.GetRange(0, lastStep + 1));
            await UniTask.WaitWhile(() => locomotion.IsMoving());
            PlayTurnState = MonsterTurnState.Idle;
        }
    }
}
