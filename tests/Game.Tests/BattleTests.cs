/*
 * Plays small battles on the grid set up by BattleGridTests: each test places a Knight and
 * Goblins, starts the battle, then plays Strikes or ends turns and checks cells, life, armor and
 * card piles. Time only passes through FrameLoop, so every wait is a bounded RunUntil that fails
 * the test when it runs out.
 */
using System.Collections.Generic;
using System.Linq;
using Battle;
using CardEngine;
using EVROLIN;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A Knight (20 life, 2 armor, a sword of 4) with a deck of Strikes (sword damage on a monster
    /// next to it) against Goblins (8 life, walk 3 cells, bite 3 next to them; when hit they heal
    /// 1, when they die they deal 3 around them), on the 6x4 grid of Views/Battle.
    /// </summary>
    public class BattleTests : BattleGridTests
    {
        /// <summary>
        /// Gives the Knight a deck of that many copies of the one Strike descriptor; with the
        /// default six and a first hand of five, one card stays in the draw pile.
        /// </summary>
        private Hero PlaceKnight(int x, int y, int strikes = 6)
        {
            return PlaceHero("Knight", x, y, Enumerable.Repeat(Resources.Load<CardDescriptor>("Cards/Strike"), strikes).ToArray());
        }

        /// <summary>
        /// The two waits follow the phase order because the battle is still in the heroes' turn
        /// when the end is requested, so waiting on HeroesTurn alone could return before the
        /// monsters have acted.
        /// </summary>
        private void EndHeroesTurn()
        {
            battleManager.RequestEndHeroesTurn();
            Assert.True(FrameLoop.RunUntil(() => battleManager.IsInPhase(TurnPhase.MonstersTurn), 600));
            Assert.True(FrameLoop.RunUntil(() => battleManager.IsInPhase(TurnPhase.HeroesTurn), 1200));
        }

        [Fact]
        public void ATurnDrawsWaitsForTheEndOfTheHeroesTurnThenTheMonstersAct()
        {
            var knight = PlaceKnight(1, 1);
            var goblin = Place<Monster>("Goblin", 3, 1);

            StartBattle(new[] { knight }, goblin);
            Assert.Equal(5, Hand.Count);
            // The Goblin is two cells away, so the Strike has no monster next to the Knight to
            // hit.
            Assert.False(new CardLogic(Hand[0]).CanBePlayedBy(knight, battleManager));
            // Sixty idle frames leave the phase unchanged: the heroes' turn ends only on request.
            FrameLoop.RunFrames(60);
            Assert.True(battleManager.IsInPhase(TurnPhase.HeroesTurn));

            EndHeroesTurn();
            // One step puts the Goblin next to the Knight; its bite of 3 takes the 2 armor, then 1
            // life, so 20 becomes 19.
            Assert.Equal(Cell(2, 1), goblin.NavigationAnchor.CurrentCell);
            Assert.Equal((19, 0), (knight.LifeComponent.Life, knight.LifeComponent.Armor));
            Assert.Equal(5, Hand.Count);
            Assert.Single(battleManager.CardsManager.EnumerateCardInDeck());
            Assert.True(new CardLogic(Hand[0]).CanBePlayedBy(knight, battleManager));
        }

        [Fact]
        public void PlayingACardAppliesItsDamageToItsTargetThenDiscardsIt()
        {
            var knight = PlaceKnight(1, 1);
            var goblin = Place<Monster>("Goblin", 2, 1);
            StartBattle(new[] { knight }, goblin);
            var strike = Hand[0];

            Assert.True(Play(strike, knight, goblin));

            // The sword's 4 takes 8 down to 4, then the Goblin's heal on being hit brings it to 5.
            Assert.Equal(8 - 4 + 1, goblin.LifeComponent.Life);
            Assert.Equal(4, Hand.Count);
            Assert.Contains(strike, battleManager.CardsManager.EnumerateCardInDiscard());
        }

        [Fact]
        public void AMonsterWalksTowardTheNearestHeroAndActsOnlyWhenItReachesIt()
        {
            var knight = PlaceKnight(0, 1);
            var goblin = Place<Monster>("Goblin", 5, 1);
            StartBattle(new[] { knight }, goblin);

            EndHeroesTurn();
            // Three cells of walking, from 5 to 2, still leave a cell between them, so there is no
            // bite.
            Assert.Equal(Cell(2, 1), goblin.NavigationAnchor.CurrentCell);
            Assert.Equal(20, knight.LifeComponent.Life);

            EndHeroesTurn();
            // It stops after one step, next to the Knight, and bites: 3 less 2 armor is 1 life
            // lost.
            Assert.Equal(Cell(1, 1), goblin.NavigationAnchor.CurrentCell);
            Assert.Equal(19, knight.LifeComponent.Life);
        }

        [Fact]
        public void AMonsterStepsOntoADeadCharactersCellToReachAHeroBoxedInByTheDead()
        {
            // The cells (0, 0), (1, 1) and (0, 2) beside the Knight each hold a character that is
            // killed once the battle has started.
            var knight = PlaceKnight(0, 1);
            var mage = Place<Hero>("Mage", 0, 2);
            var deadGoblins = new[] { Place<Monster>("Goblin", 0, 0), Place<Monster>("Goblin", 1, 1) };
            var goblin = Place<Monster>("Goblin", 2, 2);
            StartBattle(new[] { knight, mage }, goblin);
            foreach (var dead in deadGoblins.Append<Character>(mage))
            {
                dead.LifeComponent.Kill(default);
            }

            EndHeroesTurn();
            // Two steps, onto the dead goblin's cell next to the Knight, then a bite.
            Assert.Equal(Cell(1, 1), goblin.NavigationAnchor.CurrentCell);
            Assert.Equal((19, 0), (knight.LifeComponent.Life, knight.LifeComponent.Armor));

            // Each Strike nets 3 on the Goblin, 4 less the heal of 1: 8, 5, 2, then the third
            // takes it below zero.
            for (int strike = 0; strike < 3; strike++)
            {
                Assert.True(Play(Hand[0], knight, goblin));
            }
            Assert.True(FrameLoop.RunUntil(() => !battleManager.IsInBattle(), 60));
            Assert.Equal(BattleResult.HeroesWon, battleManager.Result);
        }

        [Fact]
        public void ACardIsRefusedToAUserItsUserKindRejectsAndWithoutAValidTarget()
        {
            var knight = PlaceKnight(1, 1);
            var goblin = Place<Monster>("Goblin", 3, 1);
            StartBattle(new[] { knight }, goblin);
            var strike = Hand[0];

            // Refused for a Goblin as user, for a target that is not next to the Knight, and for
            // no target.
            Assert.False(Play(strike, goblin, goblin));
            Assert.False(Play(strike, knight, goblin));
            Assert.False(Play(strike, knight, null));

            Assert.Equal(8, goblin.LifeComponent.Life);
            Assert.Contains(strike, Hand);
        }

        [Fact]
        public void DamageAndDeathAreHandedToTheTriggeredEffectsOfTheCharacters()
        {
            var knight = PlaceKnight(1, 1);
            var goblin = Place<Monster>("Goblin", 2, 1);
            var results = new List<BattleResult>();
            // Listening before StartBattle records every end result, so the single entry checked
            // below shows the end is raised once.
            battleManager.onBattleEnd.AddListener(results.Add);
            StartBattle(new[] { knight }, goblin);

            Assert.True(Play(Hand[0], knight, goblin));
            Assert.True(Play(Hand[0], knight, goblin));
            // Two Strikes take the Goblin from 8 to 5 to 2, and the Knight is untouched.
            Assert.Equal(2, goblin.LifeComponent.Life);
            Assert.Equal((20, 2), (knight.LifeComponent.Life, knight.LifeComponent.Armor));

            Assert.True(Play(Hand[0], knight, goblin));
            Assert.True(goblin.LifeComponent.IsDead());
            // The third Strike kills the Goblin, whose death deals 3 around it: 2 to armor, then 1
            // to life.
            Assert.Equal((19, 0), (knight.LifeComponent.Life, knight.LifeComponent.Armor));

            Assert.True(FrameLoop.RunUntil(() => !battleManager.IsInBattle(), 60));
            Assert.Equal(BattleResult.HeroesWon, battleManager.Result);
            Assert.Equal(new[] { BattleResult.HeroesWon }, results);
        }
    }
}
