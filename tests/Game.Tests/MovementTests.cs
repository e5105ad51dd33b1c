using System.Linq;
using Battle;
using CardEngine;
using Cysharp.Threading.Tasks;
using EVROLIN;
using EVROLIN.Navigation;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A hero with a deck of one card against Goblins, on the 6x4 grid of Views/Battle (water on
    /// the cells (3,0), (3,1), (4,1) and (3,2)); the card is played from the hand in the heroes' turn.
    /// </summary>
    public abstract class BattleGridTests
    {
        protected readonly NavigationGridComponentBase grid;
        protected readonly BattleManager battleManager;

        protected BattleGridTests()
        {
            FrameLoop.Reset();
            var scene = new GameObject("Managers");
            scene.AddComponent<DecksManager>();
            scene.AddComponent<CharactersManager>();
            scene.AddComponent<CollisionManager>();
            scene.AddComponent<PrefabPools>();
            grid = Object.Instantiate(Resources.Load<GameObject>("Views/Battle")).GetComponent<NavigationGridComponentBase>();
            battleManager = grid.GetComponentInChildren<BattleManager>();
        }

        protected T Place<T>(string view, int x, int y) where T : Character
        {
            var character = Object.Instantiate(Resources.Load<GameObject>("Views/" + view)).GetComponent<T>();
            character.GetComponent<LocomotionComponent>().SnapToCell(Cell(x, y));
            return character;
        }

        protected NavigationNode Cell(int x, int y) => grid.GetNavigationNode(new GridNodeID(x, y));

        /// <summary>
        /// Starts the battle of the hero, whose deck is made of the card only, against the goblins.
        /// </summary>
        protected void StartBattle(Hero hero, string card, params Monster[] goblins)
        {
            hero.DeckID = DeckID.Generate();
            for (int i = 0; i < 6; i++)
            {
                GameManagers.GetManager<DecksManager>().AddCardToDeck(hero.DeckID, Resources.Load<CardDescriptor>("Cards/" + card), CardInstanceType.PermanentCard);
            }
            battleManager.StartBattle(new[] { hero }, goblins);
            Assert.True(FrameLoop.RunUntil(() => battleManager.IsInPhase(TurnPhase.HeroesTurn), 600));
        }

        protected void Play(Hero hero, ICharacter target)
        {
            var card = battleManager.CardsManager.EnumerateCardInHands().First();
            UniTask<bool> play = new CardLogic(card).Play(hero, target != null ? new TargetList(new Target(target)) : null, battleManager);
            Assert.True(FrameLoop.RunUntil(() => play.Status != UniTaskStatus.Pending, 1200));
            Assert.True(play.GetAwaiter().GetResult());
        }
    }

    public class MovementTests : BattleGridTests
    {

        [Fact]
        public void ChargeWalksTheUserToTheLastFreeCellBeforeItsTarget()
        {
            var knight = Place<Hero>("Knight", 0, 0);
            var goblin = Place<Monster>("Goblin", 4, 0);
            StartBattle(knight, "Charge", goblin);

            Play(knight, goblin);

            Assert.Equal(Cell(3, 0), knight.NavigationAnchor.CurrentCell);
            Assert.False(knight.IsFollowingPath());
        }

        [Fact]
        public void ShovePushesTheTargetAwayFromTheUser()
        {
            var knight = Place<Hero>("Knight", 1, 0);
            var goblin = Place<Monster>("Goblin", 2, 0);
            StartBattle(knight, "Shove", goblin);

            Play(knight, goblin);

            Assert.Equal(Cell(4, 0), goblin.NavigationAnchor.CurrentCell);
            Assert.Equal(Cell(1, 0), knight.NavigationAnchor.CurrentCell);
        }

        [Fact]
        public void APushStopsBeforeAnOccupiedCell()
        {
            var knight = Place<Hero>("Knight", 1, 0);
            var goblin = Place<Monster>("Goblin", 2, 0);
            var other = Place<Monster>("Goblin", 4, 0);
            StartBattle(knight, "Shove", goblin, other);

            Play(knight, goblin);

            Assert.Equal(Cell(3, 0), goblin.NavigationAnchor.CurrentCell);
            Assert.Equal(Cell(4, 0), other.NavigationAnchor.CurrentCell);
        }

        [Fact]
        public void RetreatWalksToTheNearestCellFartherThanItsDistanceFromEveryMonster()
        {
            var mage = Place<Hero>("Mage", 1, 0);
            var goblin = Place<Monster>("Goblin", 2, 0);
            StartBattle(mage, "Retreat", goblin);

            // (1,1) and (0,0) lie at exactly 2 cells from the goblin: too close.
            Play(mage, null);

            Assert.Equal(Cell(1, 2), mage.NavigationAnchor.CurrentCell);
        }

        [Fact]
        public void AWalkerPausedOnACellWaitsThereUntilThePauseIsCancelled()
        {
            var goblin = Place<Monster>("Goblin", 0, 0);
            var locomotion = goblin.GetComponent<LocomotionComponent>();
            FrameLoop.RunFrame();

            Assert.Equal(6, goblin.MoveTo(Cell(5, 0), null, null, false));
            locomotion.RequestPauseOnCell(Cell(2, 0));
            Assert.True(FrameLoop.RunUntil(() => goblin.NavigationAnchor.CurrentCell == Cell(2, 0), 600));
            FrameLoop.RunFrames(120);
            Assert.Equal(Cell(2, 0), goblin.NavigationAnchor.CurrentCell);
            Assert.True(locomotion.IsMoving());

            locomotion.CancelPauseOnCell(Cell(2, 0));
            Assert.True(FrameLoop.RunUntil(() => !locomotion.IsMoving(), 600));
            Assert.Equal(Cell(5, 0), goblin.NavigationAnchor.CurrentCell);
        }
    }
}
