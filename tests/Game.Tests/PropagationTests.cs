/*
 * Checks how elemental effects spread on the shared battle grid. Props are spawned from Views/
 * onto grid cells and characters are placed. Each test then either plays a card in a started
 * battle or pushes damage straight into the battle manager's propagation manager. The frame loop
 * is stepped until the spread settles, and the test reads flammable prop state, the damage values
 * a character's life component reported, or a cell's vegetation flag. Damage is observed through
 * the onDamage event, so a recorder only sees hits dealt after it is attached.
 */
using System.Collections.Generic;
using EVROLIN;
using EVROLIN.WorldMap;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Fire through flammable props, electricity through water and line of sight, and vegetation,
    /// with the shipped cards and props (Views/Crate, Views/Vegetation).
    /// </summary>
    public class PropagationTests : BattleGridTests
    {
        /// <summary>
        /// Loads the prop prefab from Resources under Views/ and adds it to the grid's world map at
        /// the cell's position and rotation. The tests read components such as FlammableComponent
        /// from the returned GameObject.
        /// </summary>
        private GameObject AddProp(string view, int x, int y)
        {
            return grid.GetComponent<WorldMapComponent>().AddPrefabToWorldMap(Resources.Load<GameObject>("Views/" + view), Cell(x, y).GetPosition(), Cell(x, y).GetRotation(), true);
        }

        /// <summary>
        /// Appends every damage value that onDamage reports, in order, to the returned list. Hits
        /// dealt before this call are not recorded.
        /// </summary>
        private static List<int> RecordDamage(ICharacter character)
        {
            var damage = new List<int>();
            character.LifeComponent.onDamage.AddListener(damage.Add);
            return damage;
        }

        [Fact]
        public void FireSpreadsFromABurningPropToItsNeighbourAndBothBurnOut()
        {
            var crate = AddProp("Crate", 4, 3).GetComponent<FlammableComponent>();
            var neighbour = AddProp("Crate", 5, 3).GetComponent<FlammableComponent>();
            var mage = Place<Hero>("Mage", 1, 0);
            var goblin = Place<Monster>("Goblin", 4, 2);
            StartBattle(mage, "Firebomb", goblin);

            // The bomb reaches the cells next to the goblin: the first crate only.
            Play(mage, goblin);

            // Right after the play, neither crate is idle, though the bomb only reached the first.
            // So fire has already passed to the neighbour at (5,3).
            Assert.False(crate.IsIdle);
            Assert.False(neighbour.IsIdle);
            // A burnt-out crate ends with its GameObject inactive. The wait gives up after 600
            // frames, and the assertion then fails.
            Assert.True(FrameLoop.RunUntil(() => !crate.gameObject.activeSelf && !neighbour.gameObject.activeSelf, 600));
            // Once the burnt neighbour is gone, its cell is no longer blocked by an anchor.
            Assert.False(Cell(5, 3).IsBlockedByAnAnchor());
        }

        [Fact]
        public void APropBurnsOnlyOnce()
        {
            var bush = AddProp("Vegetation", 1, 0).GetComponent<FlammableComponent>();
            var goblin = Place<Monster>("Goblin", 1, 0);
            var damage = RecordDamage(goblin);
            FrameLoop.RunFrame();
            var fire = new DamageContext(2, null, null, DamageType.Fire);

            battleManager.DamagePropagationManager.PropagateDamage(new CardEngine.Target(Cell(1, 0)), fire, null);
            // The second push starts only after the first has finished propagating, so the two
            // pushes cannot overlap.
            FrameLoop.RunUntil(() => !battleManager.DamagePropagationManager.IsPropagatingDamage(), 600);
            battleManager.DamagePropagationManager.PropagateDamage(new CardEngine.Target(Cell(1, 0)), fire, null);
            FrameLoop.RunFrames(120);

            // Two fire pushes of 2 on the shared cell (1,0) leave a single recorded hit of 2 on
            // the goblin.
            Assert.Equal(new[] { 2 }, damage);
            // StartFire on the burnt bush returns false, so it cannot be lit again.
            Assert.False(bush.StartFire());
        }

        [Fact]
        public void ElectricityStruckOnAWaterCellReachesEveryoneInTheSameWaterTwice()
        {
            var mage = Place<Hero>("Mage", 0, 0);
            var goblin = Place<Monster>("Goblin", 3, 0);
            var inWater = Place<Monster>("Goblin", 3, 2);
            var dry = Place<Monster>("Goblin", 0, 3);
            var damage = new[] { RecordDamage(goblin), RecordDamage(inWater), RecordDamage(dry) };
            StartBattle(mage, "ThunderStrike", goblin, inWater, dry);

            Play(mage, goblin);

            // The struck goblin and the one at (3,2) each record two hits of 1, while the goblin
            // at (0,3) records none.
            Assert.Equal(new[] { 1, 1 }, damage[0]);
            Assert.Equal(new[] { 1, 1 }, damage[1]);
            Assert.Empty(damage[2]);
        }

        [Fact]
        public void ElectricityFromTheUserStopsAtItsRangeAndSkipsTheDead()
        {
            var mage = Place<Hero>("Mage", 0, 0);
            var dead = Place<Monster>("Goblin", 1, 0);
            var inRange = Place<Monster>("Goblin", 0, 3);
            var outOfRange = Place<Monster>("Goblin", 5, 0);
            StartBattle(mage, "ChainLightning", dead, inRange, outOfRange);
            // 20 damage is well over a goblin's 8 life, so this goblin is dead before the card is
            // played. Its recorder is attached only afterwards, so the kill is not in its list.
            dead.LifeComponent.ApplyDamage(new DamageContext(20, null, null, DamageType.None));
            var damage = new[] { RecordDamage(dead), RecordDamage(inRange), RecordDamage(outOfRange) };

            // Played with no target: the dead goblin at (1,0) records nothing, the one at (0,3)
            // records one hit of 1, and the one at (5,0) records nothing.
            Play(mage, null);

            Assert.Empty(damage[0]);
            Assert.Equal(new[] { 1 }, damage[1]);
            Assert.Empty(damage[2]);
        }

        [Fact]
        public void GrowCoversATargetNextToVegetationThenClearsIt()
        {
            AddProp("Vegetation", 2, 3);
            var knight = Place<Hero>("Knight", 0, 0);
            var goblin = Place<Monster>("Goblin", 1, 3);
            StartBattle(knight, "Overgrowth", goblin);

            // The first play covers the goblin's cell (1,3), beside the bush at (2,3), with
            // vegetation.
            Play(knight, goblin);
            Assert.True(Cell(1, 3).HasFlag(EVROLIN.Navigation.CellFlags.Vegetation));

            // A second play on the same target clears the vegetation at (1,3), while the bush's
            // own cell keeps its flag.
            Play(knight, goblin);
            Assert.False(Cell(1, 3).HasFlag(EVROLIN.Navigation.CellFlags.Vegetation));
            Assert.True(Cell(2, 3).HasFlag(EVROLIN.Navigation.CellFlags.Vegetation));
        }
    }
}
