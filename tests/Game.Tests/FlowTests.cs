/*
 * Tests of how card effects flow through a battle. Each test places a Knight and Goblins on grid
 * cells and starts the battle, which deals the hero its five starting cards. It then plays one
 * card from the hand and reads lives or pile counts. Card(name) loads a shipped card, while
 * Card(name, effects) writes a test card whose effects are a JSON array. Expected lives are traced
 * from a Goblin's 8 life and the heal of 1 it gets after each hit it survives.
 */
using CardEngine;
using EVROLIN;
using GameplayAttributes;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A Knight (sword of 4) against Goblins (8 life; when hit and alive they heal 1).
    /// </summary>
    public class FlowTests : CardBattle
    {
        [Fact]
        public void AFlowCardPlayedFromTheHandAppliesItsEffectsToEachCharacterOfItsArea()
        {
            CardDescriptor shockwave = Card("Shockwave"), strike = Card("Strike");
            // Five cards fill the starting hand that the heroes draw, so the Strikes only pad it
            // out.
            var knight = PlaceHero("Knight", 1, 1, shockwave, strike, strike, strike, strike);
            var target = Place<Monster>("Goblin", 2, 1);
            var next = Place<Monster>("Goblin", 3, 1);
            // This Goblin at (5, 3) lies outside the area around the target at (2, 1), so it
            // should keep its 8 life.
            var far = Place<Monster>("Goblin", 5, 3);
            StartBattle(new[] { knight }, target, next, far);

            Play(shockwave, knight, target);

            // A life of 7 is a net loss of 1 after the Goblin's heal of 1, so 8 - 2 + 1 for each
            // Goblin in the area.
            Assert.Equal((7, 7, 8), (target.LifeComponent.Life, next.LifeComponent.Life, far.LifeComponent.Life));
        }

        [Fact]
        public void ACharacterInTheAreasOfTwoTargetsGetsTheEffectsOnce()
        {
            // Every character becomes a target, then for each target the Monsters within a radius
            // of 2 take 2 damage.
            CardDescriptor aroundEveryone = Card("AroundEveryone", "[ { \"$type\": \"CardEngine.CardEffect.TryAddTargetCharacters\", \"targetCandidatesCollector\": \"AllCharacters\" }, " +
                "{ \"$type\": \"CardEngine.CardEffect.EffectArea\", \"characterFilter\": \"Monster\", \"effectRange\": { \"rangeType\": \"Radius\", \"effectRange\": { \"expressionString\": \"2\" } }, " +
                "\"areaEffects\": [ { \"$type\": \"CardEngine.CardEffect.ApplyDamage\", \"damage\": 2 } ] } ]");
            var knight = PlaceHero("Knight", 0, 1, aroundEveryone, aroundEveryone, aroundEveryone, aroundEveryone, aroundEveryone);
            var goblin = Place<Monster>("Goblin", 2, 1);
            var next = Place<Monster>("Goblin", 2, 2);
            StartBattle(new[] { knight }, goblin, next);

            // Each Goblin lies in its own area and in the other's.
            Play(aroundEveryone, knight);

            // One hit gives 8 - 2 + 1 = 7; a second hit would have left 6.
            Assert.Equal((7, 7), (goblin.LifeComponent.Life, next.LifeComponent.Life));
        }

        [Fact]
        public void AHeightAdvantageAddsNothingToTheDamageOfACardWithoutWeapon()
        {
            // Each Monster is added as a target, then every target takes 2 damage with the
            // height-advantage modifier applied.
            CardDescriptor hit = Card("HeightHit", "[ { \"$type\": \"CardEngine.CardEffect.ForEachCharacter\", \"heroes\": false, \"monsters\": true, " +
                "\"effects\": [ { \"$type\": \"CardEngine.CardEffect.TryAddTargetCharacters\", \"targetCandidatesCollector\": \"CharacterExpression\", \"targetCandidate\": { \"expressionString\": \"CurrentCharacter\" } } ] }, " +
                "{ \"$type\": \"CardEngine.CardEffect.ApplyDamage\", \"damage\": 2, \"targetDamageModifiers\": [ { \"$type\": \"CardEngine.CardEffect.DamageModifier.ApplyHeightAdvantage\" } ] } ]");
            var knight = PlaceHero("Knight", 1, 1, hit, hit, hit, hit, hit);
            var goblin = Place<Monster>("Goblin", 2, 1);
            StartBattle(new[] { knight }, goblin);

            // A card for any hero uses none of the Knight's weapons.
            Play(hit, knight);

            // The damage stays 2 rather than becoming the sword's 4, and the Goblin then heals 1.
            Assert.Equal(8 - 2 + 1, goblin.LifeComponent.Life);
        }

        [Fact]
        public void ALoopRunsItsCountOrWhileItsConditionsHold()
        {
            CardDescriptor strike = Card("Strike");
            // Exhausts a Strike from the hand again and again while the hand still holds a Strike.
            CardDescriptor exhaustStrikes = Card("ExhaustStrikes", "[ { \"$type\": \"CardEngine.CardEffect.Loop\", \"loopPolicy\": \"WhileEffectConditionIsTrue\", " +
                "\"effectConditions\": [ { \"$type\": \"CardEngine.CardCondition.HasCardInHand\", \"card\": \"Cards/Strike\" } ], " +
                "\"effects\": [ { \"$type\": \"CardEngine.CardEffect.ExhaustCard\", \"exhaustType\": \"FromHand\", \"card\": \"Cards/Strike\" } ] } ]");
            var knight = PlaceHero("Knight", 1, 1, Card("Flurry"), exhaustStrikes, strike, strike, strike);
            var goblin = Place<Monster>("Goblin", 2, 1);
            StartBattle(new[] { knight }, goblin);

            // Two hits of 2, each followed by the heal: 8 → 7 → 6.
            Play(Card("Flurry"), knight, goblin);
            Assert.Equal(8 - 2 + 1 - 2 + 1, goblin.LifeComponent.Life);

            Play(exhaustStrikes, knight);
            // The tuple is (hand, draw, discard, exhaust): all three Strikes left the hand for the
            // exhaust pile.
            Assert.Equal((0, 0, 0, 3), Counts(strike));
        }

        [Fact]
        public void AnEarlyReturnStopsTheEffectsAfterIt()
        {
            CardDescriptor bash = Card("Bash");
            // The Mends only pad the hand to five cards.
            var knight = PlaceHero("Knight", 1, 1, bash, bash, Card("Mend"), Card("Mend"), Card("Mend"));
            var goblin = Place<Monster>("Goblin", 2, 1);
            StartBattle(new[] { knight }, goblin);

            // Not upgraded: the sword's 4, then the early return.
            Play(bash, knight, goblin);
            Assert.Equal(8 - 4 + 1, goblin.LifeComponent.Life);

            // Upgraded: the sword's 4 and 3 more.
            InHand(bash).UpgradeCard(1, LifeSpan.NumberOfBattles, 1);
            Play(bash, knight, goblin);
            // The first play leaves 5. The 4 damage brings it to 1 and the heal to 2, then 3 more
            // brings it to 0 with no heal after death.
            Assert.Equal(5 - 4 + 1 - 3 + 1, goblin.LifeComponent.Life);
        }
    }
}
