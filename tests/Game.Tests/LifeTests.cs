/*
 * Tests of the life and dodge components on a fresh instance of the Knight view, after resetting
 * the frame loop. Damage goes through armor first, healing stops at the maximum life, and lethal
 * damage raises one death event and records the dealer. A dodge chance overridden to 1 turns a hit
 * into no damage.
 */
using EVROLIN;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LifeTests
    {
        [Fact]
        public void DamageGoesThroughArmorDownToDeathAndHealStopsAtTheMaximum()
        {
            FrameLoop.Reset();
            var knight = Object.Instantiate(Resources.Load<GameObject>("Views/Knight")).GetComponent<Hero>();
            var life = knight.LifeComponent;
            int deaths = 0;
            life.onDie.AddListener(() => deaths++);

            // The 2 armor takes 2 of the 5 damage, and life takes the other 3 (20 → 17), which is
            // the value returned.
            Assert.Equal(3, life.ApplyDamage(new DamageContext(5, null, null, DamageType.Weapon)));
            Assert.Equal(0, life.Armor);
            Assert.Equal(17, life.Life);

            life.Heal(10);
            // 17 + 10 would be 27, but life stops at the maximum of 20.
            Assert.Equal(20, life.Life);

            // All 25 are returned even though only 20 life remained.
            Assert.Equal(25, life.ApplyDamage(new DamageContext(25, knight, null, DamageType.Weapon)));
            Assert.True(life.IsDead());
            Assert.Equal(0, life.Life);
            Assert.Equal(1, deaths);
            // The character passed as the damage's second argument is recorded as a dealer.
            Assert.Contains(knight, life.LastDamageDealers);
        }

        [Fact]
        public void DodgeTakesNoDamageWhenTheChanceIsCertain()
        {
            FrameLoop.Reset();
            var knight = Object.Instantiate(Resources.Load<GameObject>("Views/Knight"));
            // Overrides the current dodge chance to 1 with a permanent modifier.
            knight.GetComponent<GameplayAttributes.AttributesComponent>().AddModifier(new GameplayAttributes.Modifiers.ValueModifier(GlobalSettings.GameplayAttributes.dodgeChance, 1, GameplayAttributes.Modifiers.ValueModifier.Operation.Override, GameplayAttributes.Modifier.Target.CurrentValue, GameplayAttributes.LifeSpan.Permanent, 0));
            int dodges = 0;
            var dodge = knight.GetComponent<DodgeComponent>();
            dodge.onDodge.AddListener(() => dodges++);

            // The dodged hit returns 0 damage and raises onDodge once.
            Assert.Equal(0, dodge.TryDodgeDamage(new DamageContext(5, null, null, DamageType.Weapon)));
            Assert.Equal(1, dodges);
        }
    }
}
