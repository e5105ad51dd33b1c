/*
 * Unit tests of AttributesCollection with the descriptors of GlobalSettings.GameplayAttributes:
 * each builds a collection from base entries, adds value or bool modifiers, and checks base
 * values, current values and change listeners. Modifiers with a LifeSpan of NumberOfBattles are
 * expected to drop out after that many OnBattleEnd calls, while permanent ones stay. The expected
 * numbers also fix what an attribute reads when the collection holds no entry for it, such as 5
 * for turnDraw and 1 for pushFactor.
 */
using System.Collections.Generic;
using EVROLIN;
using GameplayAttributes;
using GameplayAttributes.Modifiers;
using Xunit;

namespace Game.Tests
{
    public class AttributesTests
    {
        private readonly GameplayAttributesSettings settings = GlobalSettings.GameplayAttributes;

        /// <summary>
        /// Wraps a typed value in a GenericValue, so one list can hold base values of different
        /// types, such as the int life and the DamageType below.
        /// </summary>
        private static AttributeBaseValue Entry<T>(AttributeDescriptor<T> attribute, T value)
        {
            return new AttributeBaseValue { attribute = attribute, baseValue = GenericValue.FromValue(value) };
        }

        [Fact]
        public void BattleModifiersEndWithTheirBattlesAndPermanentOnesStay()
        {
            // Both collections start with no entries, so turnDraw starts from the base of 5 that
            // GetBaseValue reports at the end.
            var card = new AttributesCollection(new List<AttributeBaseValue>());
            card.AddModifier(new BoolModifier(settings.ephemeral, true, Modifier.Target.CurrentValue, LifeSpan.NumberOfBattles, 1));
            var battle = new AttributesCollection(new List<AttributeBaseValue>());
            battle.AddModifier(new ValueModifier(settings.turnDraw, 2, ValueModifier.Operation.Add, Modifier.Target.CurrentValue, LifeSpan.NumberOfBattles, 1));
            battle.AddModifier(new ValueModifier(settings.turnDraw, 1, ValueModifier.Operation.Add, Modifier.Target.CurrentValue, LifeSpan.NumberOfBattles, 2));
            battle.AddModifier(new ValueModifier(settings.turnDraw, 2, ValueModifier.Operation.Multiply, Modifier.Target.CurrentValue, LifeSpan.Permanent, 1));
            Assert.True(card.GetCurrentValue(settings.ephemeral));
            // The two Adds go in before the Multiply: (5 + 2 + 1) * 2 = 16.
            Assert.Equal((5 + 2 + 1) * 2, battle.GetCurrentValue(settings.turnDraw));

            card.OnBattleEnd();
            // The first battle end removes the one-battle modifiers, the +2 and the ephemeral
            // flag; the +1 has a battle left, giving (5 + 1) * 2 = 12.
            battle.OnBattleEnd();
            Assert.False(card.GetCurrentValue(settings.ephemeral));
            Assert.Equal((5 + 1) * 2, battle.GetCurrentValue(settings.turnDraw));

            // The second end removes the +1; the permanent times-2 stays on the base of 5, which
            // CurrentValue modifiers never change.
            battle.OnBattleEnd();
            Assert.Equal(5 * 2, battle.GetCurrentValue(settings.turnDraw));
            Assert.Equal(5, battle.GetBaseValue(settings.turnDraw));
        }

        [Fact]
        public void CurrentValueListenersFireWhenTheValueChanges()
        {
            var character = new AttributesCollection(new[] { Entry(settings.armor, 0) });
            var armorChanges = new List<AttributeDescriptor>();
            var anyChanges = new List<AttributeDescriptor>();
            // One listener watches armor only, the other every attribute; each list's Add is the
            // callback, so the lists record the calls in order.
            character.AddCurrentValueChangedListener(settings.armor, armorChanges.Add);
            character.AddCurrentValueChangedListener(anyChanges.Add);

            // Armor goes from 0 to 3, so both listeners hear it once.
            character.AddModifier(new ValueModifier(settings.armor, 3, ValueModifier.Operation.Add, Modifier.Target.CurrentValue, LifeSpan.NumberOfBattles, 1), true, "test");
            // Adding 0 leaves armor at 3, and the lists show that no change is reported for it.
            character.AddModifier(new ValueModifier(settings.armor, 0, ValueModifier.Operation.Add, Modifier.Target.CurrentValue, LifeSpan.Permanent, 1));
            // movementRange has no entry in this collection, yet its change still reaches the
            // listener for all attributes.
            character.AddModifier(new ValueModifier(settings.movementRange, 2, ValueModifier.Operation.Add, Modifier.Target.CurrentValue, LifeSpan.Permanent, 1));
            Assert.Equal(new[] { settings.armor }, armorChanges);
            Assert.Equal(new AttributeDescriptor[] { settings.armor, settings.movementRange }, anyChanges);

            // anyChanges.Add makes a new delegate here, and the count of 2 below shows that it
            // still removes the one registered above.
            character.RemoveCurrentValueChangedListener(anyChanges.Add);
            // Ending the battle drops the +3, so armor falls back to 0, and only the armor
            // listener, still registered, records it.
            character.OnBattleEnd();
            Assert.Equal(new[] { settings.armor, settings.armor }, armorChanges);
            Assert.Equal(2, anyChanges.Count);
        }

        [Fact]
        public void ValuesAreReadWithTheTypeOfTheirDescriptor()
        {
            var weapon = new AttributesCollection(new[] { Entry(settings.life, 30), Entry(settings.weaponDamageType, DamageType.Fire) });
            // A BaseValue modifier raises the base itself, 30 + 10 = 40; the CurrentValue one then
            // works from that base, 40 - 15 = 25.
            weapon.AddModifier(new ValueModifier(settings.life, 10, ValueModifier.Operation.Add, Modifier.Target.BaseValue, LifeSpan.Permanent, 1));
            weapon.AddModifier(new ValueModifier(settings.life, -15, ValueModifier.Operation.Add, Modifier.Target.CurrentValue, LifeSpan.Permanent, 1));

            int maxLife = weapon.GetBaseValue(settings.life);
            int life = weapon.GetCurrentValue(settings.life);
            Assert.Equal((40, 25), (maxLife, life));
            // Read through the non-generic descriptor, the values still compare, here 25 < 40.
            Assert.True(weapon.GetCurrentValue((AttributeDescriptor)settings.life) < weapon.GetBaseValue((AttributeDescriptor)settings.life));
            Assert.Equal(DamageType.Fire, weapon.GetCurrentValue(settings.weaponDamageType));
            // pushFactor has no entry, yet reading it gives 1, while HasAttribute below reports it
            // as missing.
            Assert.Equal(1f, weapon.GetCurrentValue<float>(settings.pushFactor));
            // loadedArrow has no entry either and reads as null.
            Assert.Null(weapon.GetCurrentValue(settings.loadedArrow));
            Assert.True(weapon.HasAttribute(settings.life));
            Assert.False(weapon.HasAttribute(settings.pushFactor));
        }
    }
}
