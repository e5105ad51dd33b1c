/*
 * Tests of cards that move characters and of walking itself. Each test places characters on cells,
 * starts a battle with a named card and plays it, then compares the cells the characters end on.
 * The last test drives a Goblin's locomotion frame by frame with FrameLoop, and shows that a pause
 * requested on a cell holds the walker there until it is cancelled.
 */
using CardEngine;
using EVROLIN;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MovementTests : CardBattle
    {
        [Fact]
        public void ChargeWalksTheUserToTheLastFreeCellBeforeItsTarget()
        {
            var knight = Place<Hero>("Knight", 0, 0);
            var goblin = Place<Monster>("Goblin", 4, 0);
            StartBattle(knight, "Charge", goblin);

            Play(knight, goblin);

            // The Goblin holds (4, 0), so the Charge ends one cell short at (3, 0), and the walk
            // is over by the time Play returns.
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

            // The Goblin is pushed two cells, from (2, 0) to (4, 0), away from the Knight, and the
            // Knight stays where it was.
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

            // The same push ends at (3, 0) because the second Goblin holds (4, 0).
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

            // (1, 2) is |1 - 2| + |2 - 0| = 3 cells from the Goblin.
            Assert.Equal(Cell(1, 2), mage.NavigationAnchor.CurrentCell);
        }

        [Fact]
        public void AMoveThatFindsNoPathTakesNoMovementPoint()
        {
            // The way to a cell a monster holds is closed: the move, partial paths allowed, fails.
            CardDescriptor toMonster = Card("MoveToMonster", "[ { \"$type\": \"CardEngine.CardEffect.ForEachCharacter\", \"heroes\": false, \"monsters\": true, " +
                "\"effects\": [ { \"$type\": \"CardEngine.CardEffect.MoveCharacterToCell\", \"allowPartialPathWhenOccupied\": true, \"consumeMovementPoints\": true, " +
                "\"character\": { \"expressionString\": \"CardUser\" }, \"destinationCell\": { \"expressionString\": \"CurrentCharacter.NavigationAnchor.CurrentCell\" } } ] } ]");
            var knight = PlaceHero("Knight", 0, 0, toMonster, toMonster, toMonster, toMonster, toMonster);
            // The lone Goblin's cell is the destination of the move, so no path can reach it.
            StartBattle(new[] { knight }, Place<Monster>("Goblin", 5, 3));
            // The points are read before the play so the test can show the failed move spends
            // none.
            int points = battleManager.MovementPoints;

            Play(toMonster, knight);

            Assert.Equal(points, battleManager.MovementPoints);
            Assert.Equal(Cell(0, 0), knight.NavigationAnchor.CurrentCell);
        }

        [Fact]
        public void AWalkerPausedOnACellWaitsThereUntilThePauseIsCancelled()
        {
            var goblin = Place<Monster>("Goblin", 0, 0);
            var locomotion = goblin.GetComponent<LocomotionComponent>();
            FrameLoop.RunFrame();

            // MoveTo returns 6 for the way from (0, 0) to (5, 0), counting both end cells.
            Assert.Equal(6, goblin.MoveTo(Cell(5, 0), null, null, false));
            locomotion.RequestPauseOnCell(Cell(2, 0));
            Assert.True(FrameLoop.RunUntil(() => goblin.NavigationAnchor.CurrentCell == Cell(2, 0), 600));
            // After 120 more frames the walker is still on (2, 0) but still counts as moving.
            FrameLoop.RunFrames(120);
            Assert.Equal(Cell(2, 0), goblin.NavigationAnchor.CurrentCell);
            Assert.True(locomotion.IsMoving());

            locomotion.CancelPauseOnCell(Cell(2, 0));
            // Once the pause is cancelled the walk resumes and ends at (5, 0); each wait is capped
            // at 600 frames.
            Assert.True(FrameLoop.RunUntil(() => !locomotion.IsMoving(), 600));
            Assert.Equal(Cell(5, 0), goblin.NavigationAnchor.CurrentCell);
        }
    }
}
