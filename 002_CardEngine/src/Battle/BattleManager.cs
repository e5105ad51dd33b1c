using System;
using System.Collections.Generic;
using System.Threading;
using CardEngine;
using CardEngine.CardEffect.Triggers;
using Cysharp.Threading.Tasks;
using EVROLIN;
using EVROLIN.Progression;
using EVROLIN.WorldMap;
using UnityEngine;
using UnityEngine.Events;

namespace Battle
{
    /// <summary>
    /// Runs a battle turn after turn until one side is dead: each turn begins, the heroes draw,
    /// the heroes play until the end of their turn is asked, the turn ends, the monsters act.
    /// Its CardsManager stands on the same GameObject.
    /// </summary>
    public class BattleManager : BattleManagerBase
    {
        public enum BattleStatus
        {
            None,
            Won,
            Lost,
        }

        /// <summary>
        /// The preview battle that card texts and previews are computed on, when the scene has one.
        /// </summary>
        [SerializeField] private PreviewCardsManager battlePreview;

        private readonly BattleBrain battleBrain = new BattleBrain();
        private readonly Dictionary<TurnPhase, BattleTask> tasks = new Dictionary<TurnPhase, BattleTask>();
        private BattleTaskHeroesTurn heroesTurn;
        private CancellationTokenSource battleCancellation;
        private TurnPhase currentPhase;
        private bool inBattle;

        /// <summary>
        /// Invoked when one side is dead, with the result.
        /// </summary>
        public UnityEvent<BattleResult> onBattleEnd = new UnityEvent<BattleResult>();

        public BattleResult Result { get; private set; }

        /// <summary>
        /// The result as the run reads it: won by the heroes, lost, or none yet.
        /// </summary>
        public BattleStatus battleStatus => Result == BattleResult.HeroesWon ? BattleStatus.Won : Result == BattleResult.MonstersWon ? BattleStatus.Lost : BattleStatus.None;

        /// <summary>
        /// The sector of the world map the battle is fought in, when it is fought in one.
        /// </summary>
        public Sector BattleSector { get; private set; }

        public BattleBrain BattleBrain => battleBrain;

        public PreviewCardsManager BattlePreview => battlePreview;

        public CardsManager CardsManager => GetComponent<CardsManager>();

        public override CardsManagerBase CardsManagerBase => CardsManager;

        private void Awake()
        {
            GameManagers.RegisterManager(this);
            heroesTurn = new BattleTaskHeroesTurn(TurnPhase.HeroesTurn, this);
            tasks.Add(TurnPhase.Draw, new BattleTaskDraw(TurnPhase.Draw, this));
            tasks.Add(TurnPhase.HeroesTurn, heroesTurn);
            tasks.Add(TurnPhase.EndTurn, new EndTurnPhase(TurnPhase.EndTurn, this));
            tasks.Add(TurnPhase.MonstersTurn, new BattleTaskMonsterTurn(TurnPhase.MonstersTurn, this));
        }

        private void OnDestroy()
        {
            battleCancellation?.Cancel();
            GameManagers.UnregisterManager(this);
        }

        public bool IsInBattle()
        {
            return inBattle;
        }

        public bool IsInPhase(TurnPhase turnPhase)
        {
            return inBattle && currentPhase == turnPhase;
        }

        /// <summary>
        /// Starts a battle between heroes and monsters already standing on the grid, with the
        /// cards of the heroes' decks. onBattleEnd tells when it is over and Result who won.
        /// </summary>
        public void StartBattle(IEnumerable<Hero> heroes, IEnumerable<Monster> monsters, Sector battleSector = null)
        {
            BattleSector = battleSector;
            battleHeroes.Clear();
            battleMonsters.Clear();
            List<DeckID> deckIds = new List<DeckID>();
            foreach (Hero hero in heroes)
            {
                battleHeroes.Add(hero);
                deckIds.Add(hero.DeckID);
            }
            battleMonsters.AddRange(monsters);
            CardsManager.StartBattle(deckIds);

            Result = BattleResult.None;
            inBattle = true;
            battleCancellation = new CancellationTokenSource();
            RunBattle(battleCancellation.Token).Forget();
        }

        public override void RequestEndHeroesTurn()
        {
            heroesTurn.RequestEndTurn();
        }

        private async UniTask RunBattle(CancellationToken cancellationToken)
        {
            while (Result == BattleResult.None)
            {
                foreach (TurnPhase turnPhase in Enum.GetValues(typeof(TurnPhase)))
                {
                    currentPhase = turnPhase;
                    if (turnPhase == TurnPhase.MonstersTurn)
                    {
                        battleBrain.ComputePlayOrder(battleMonsters);
                    }

                    OnBeginTurnPhase trigger = TriggerPool.Acquire<OnBeginTurnPhase>().Init(turnPhase);
                    await ApplyTriggeredEffects(trigger, null, cancellationToken);
                    TriggerPool.Release(trigger);

                    if (tasks.TryGetValue(turnPhase, out BattleTask task))
                    {
                        task.Start(cancellationToken);
                        await UniTask.WaitWhile(() => task.IsRunning() && ComputeResult() == BattleResult.None, cancellationToken: cancellationToken);
                    }

                    Result = ComputeResult();
                    if (Result != BattleResult.None)
                    {
                        break;
                    }
                }
            }
            EndBattle();
        }

        private BattleResult ComputeResult()
        {
            if (battleHeroes.TrueForAll(hero => hero.LifeComponent.IsDead()))
            {
                return BattleResult.MonstersWon;
            }
            if (battleMonsters.TrueForAll(monster => monster.LifeComponent.IsDead()))
            {
                return BattleResult.HeroesWon;
            }
            return BattleResult.None;
        }

        /// <summary>
        /// Stops what the phase still runs and empties the piles.
        /// </summary>
        private void EndBattle()
        {
            inBattle = false;
            battleCancellation.Cancel();
            CardsManager.EndBattle();
            onBattleEnd.Invoke(Result);
            GameManagers.TryGetManager<ProgressionManager>()?.TerminateBattle();
        }

        /// <summary>
        /// Leaves the battle: one still running stops with no result, and its characters are let go.
        /// </summary>
        public void StopBattle()
        {
            if (inBattle)
            {
                inBattle = false;
                battleCancellation.Cancel();
                CardsManager.EndBattle();
            }
            battleHeroes.Clear();
            battleMonsters.Clear();
        }
    }
}
