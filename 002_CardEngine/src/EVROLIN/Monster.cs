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
                    float distance = NavigationAnchor.NavigationGridComponent.ComputeManhatanDistance(NavigationAnchor.CurrentCell, hero.NavigationAnchor.CurrentCell, DistanceUnit.Cells);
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
        /// Walks the way to the hero, at most movementRange cells, never onto an occupied cell, and
        /// stops at the first cell from which the hero is in reach.
        /// </summary>
        private async UniTask MoveToward(ICharacter hero, IMonsterTarget monsterTarget, IWeapon weapon)
        {
            CellFlags walkableFlags = navigationContext.WalkableFlags | CellFlags.Hero;
            List<NavigationNode> path = NavigationAnchor.NavigationGridComponent.FindPath(NavigationAnchor.CurrentCell, hero.NavigationAnchor.CurrentCell, walkableFlags);
            if (path == null)
            {
                return;
            }

            int movementRange = AttributesComponent.GetCurrentValue(GlobalSettings.GameplayAttributes.movementRange);
            int lastStep = 0;
            for (int step = 1; step <= movementRange && step < path.Count - 1 && !path[step].IsBlockedByAnAnchor(); step++)
            {
                lastStep = step;
                if (monsterTarget.QuickRangeCheck(path[step], hero, weapon))
                {
                    break;
                }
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

        public List<CardDescriptor> GetActionList()
        {
            List<CardDescriptor> actions = new List<CardDescriptor>();
            if (nextAction != null)
            {
                actions.Add(nextAction);
            }
            return actions;
        }

        public IEnumerable<CharacterTriggeredEffects> GetTriggeredEffectToShowInCharacterStats()
        {
            foreach (CharacterTriggeredEffects triggeredEffect in triggeredEffects)
            {
                if (triggeredEffect.showInCharacterStatPanel)
                {
                    yield return triggeredEffect;
                }
            }
        }
    }
}
