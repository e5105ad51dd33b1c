/*
 * The card battle test base and tests of the card piles. CardBattle writes test cards as JSON
 * resources or loads shipped ones, finds a card of a given descriptor in the hand, plays it while
 * asserting the play succeeded, and counts a descriptor in the hand, draw, discard and exhaust
 * piles. PilesTests uses these helpers to check copying a card, drawing from a short draw pile,
 * generating cards by quantity kind, selectors run without a selected list, and where the cards
 * not chosen by DrawAndChoose go.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CardEngine;
using CardEngine.CardEffect;
using CardEngine.CardEffect.CardsSelectors;
using Cysharp.Threading.Tasks;
using EVROLIN;
using UnityEngine;
using UnityEngine.Localization;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The battle grid's scene with decks of given cards, cards written as JSON the way the
    /// shipped cards are. The heroes draw 5 cards at the start.
    /// </summary>
    public abstract class CardBattle : BattleGridTests
    {
        protected CardsManager Cards => battleManager.CardsManager;

        /// <summary>
        /// A card of the given effects (a JSON array), for any hero, without target.
        /// </summary>
        protected static CardDescriptor Card(string name, string effects)
        {
            // Each card is written to its own file named after it under Tests, so a later call
            // with the same name overwrites it.
            Directory.CreateDirectory(Path.Combine(Resources.Root, "Tests"));
            // With the user AnyHero and the target BattleManager, the card needs no target
            // character.
            File.WriteAllText(Path.Combine(Resources.Root, "Tests", name + ".json"), "{ \"$type\": \"CardEngine.CardDescriptor\", " +
                "\"cardUser\": { \"$type\": \"CardEngine.CardUser.AnyHero\" }, \"cardTarget\": { \"$type\": \"CardEngine.CardTarget.BattleManager\" }, " +
                "\"cardEffects\": " + effects + " }");
            return Resources.Load<CardDescriptor>("Tests/" + name);
        }

        protected static CardDescriptor Card(string name) => Resources.Load<CardDescriptor>("Cards/" + name);

        /// <summary>
        /// Returns the first instance of the descriptor in the hand; First throws if the hand holds
        /// none.
        /// </summary>
        protected CardInstance InHand(CardDescriptor card) => Hand.First(cardInstance => cardInstance.CardDescriptor == card);

        /// <summary>
        /// The test fails if the play returns false.
        /// </summary>
        protected void Play(CardDescriptor card, ICharacter user, ICharacter target = null) => Assert.True(Play(InHand(card), user, target));

        protected (int hand, int draw, int discard, int exhaust) Counts(CardDescriptor card) =>
            (Cards.CountCardsInHand(card), Cards.CountCardsInDeck(card), Cards.CountCardsInDiscard(card), Cards.EnumerateCardInExhaust().Count(c => c.CardDescriptor == card));
    }

    public class PilesTests : CardBattle
    {
        [Fact]
        public void ACardPilesCardPlayedFromTheHandCopiesACardOfTheHand()
        {
            CardDescriptor strike = Card("Strike");
            var knight = PlaceHero("Knight", 0, 1, Card("Mirror"), strike, strike, strike, strike);
            StartBattle(new[] { knight }, Place<Monster>("Goblin", 5, 1));
            List<CardInstance> before = Hand;

            Play(Card("Mirror"), knight);

            // The copy is the only card in the hand after the play that was not in the list taken
            // before it.
            CardInstance copy = Hand.Single(card => !before.Contains(card));
            Assert.Equal((strike, knight.DeckID), (copy.CardDescriptor, copy.DeckId));
            // The four Strikes drawn at the start plus the copy make 5 in the hand.
            Assert.Equal((5, 0, 0, 0), Counts(strike));
            // Mirror itself went to the discard pile after being played.
            Assert.Equal((0, 0, 1, 0), Counts(Card("Mirror")));
        }

        [Fact]
        public void SelectCardsFromStackShufflesTheDiscardPileUnderAShortDrawPile()
        {
            CardDescriptor strike = Card("Strike"), mend = Card("Mend"), focus = Card("Focus");
            var knight = PlaceHero("Knight", 0, 1, Card("Insight"), strike, strike, strike, strike);
            StartBattle(new[] { knight }, Place<Monster>("Goblin", 5, 1));
            Cards.AddCard(knight.DeckID, mend, CardDestination.Deck);
            Cards.AddCard(knight.DeckID, focus, CardDestination.Discard);
            // The five starting cards were all drawn, so the Mend is alone in the draw pile and
            // both Focus cards are in the discard pile.
            Cards.AddCard(knight.DeckID, focus, CardDestination.Discard);

            // Two cards are offered, the draw pile holds one: the Mend on top, then a Focus of the
            // discard pile; the first offered is chosen, the other goes to the discard pile.
            Play(Card("Insight"), knight);

            // The Mend was chosen and is now in the hand.
            Assert.Equal((1, 0, 0, 0), Counts(mend));
            // Both Focus cards were shuffled under the Mend; the one offered went back to the
            // discard pile and the other stayed in the draw pile.
            Assert.Equal((0, 1, 1, 0), Counts(focus));
        }

        [Fact]
        public void GenerateCardMakesAsManyCardsAsItsQuantityKindSays()
        {
            // The placeholders are filled with Replace rather than string.Format, because Format
            // would treat the JSON braces as format items.
            string generate = "[ { \"$type\": \"CardEngine.CardEffect.GenerateCard\", \"card\": \"Cards/{0}\", {1} } ]";
            CardDescriptor fixNumber = Card("GenerateFix", generate.Replace("{0}", "Strike").Replace("{1}", "\"quantityType\": \"FixNumber\", \"numberOfCopies\": 3"));
            CardDescriptor expression = Card("GenerateExpression", generate.Replace("{0}", "Mend").Replace("{1}", "\"quantityType\": \"Expression\", \"numberOfCopiesExpression\": { \"expressionString\": \"1 + 1\" }"));
            CardDescriptor perHero = Card("GeneratePerHero", generate.Replace("{0}", "Focus").Replace("{1}", "\"quantityType\": \"OnePerHeroes\""));
            CardDescriptor perOtherHero = Card("GeneratePerOtherHero", generate.Replace("{0}", "Spark").Replace("{1}", "\"quantityType\": \"OnePerOtherHeroes\""));
            var knight = PlaceHero("Knight", 0, 1, fixNumber, expression, perHero, perOtherHero, Card("Bash"));
            var mage = PlaceHero("Mage", 0, 2);
            GameManagers.GetManager<CharactersManager>().RegisterCharacter(knight);
            GameManagers.GetManager<CharactersManager>().RegisterCharacter(mage);
            StartBattle(new[] { knight, mage }, Place<Monster>("Goblin", 5, 1));

            Play(fixNumber, knight);
            Play(expression, knight);
            Play(perHero, knight);
            Play(perOtherHero, knight);

            // 3 fixed copies, 1 + 1 = 2 from the expression, one Focus for each of the two heroes,
            // and one Spark for the single other hero.
            Assert.Equal((3, 2, 2, 1), (Cards.CountCardsInHand(Card("Strike")), Cards.CountCardsInHand(Card("Mend")), Cards.CountCardsInHand(Card("Focus")), Cards.CountCardsInHand(Card("Spark"))));
            // Each Focus can be used by exactly one hero, one for the Knight and one for the Mage,
            // in that order.
            Assert.Equal(new ICharacter[] { knight, mage }, Hand.Where(card => card.CardDescriptor == Card("Focus")).Select(card => card.GetValidUsers().Single()));
            Assert.Equal(new ICharacter[] { mage }, InHand(Card("Spark")).GetValidUsers());
            // Every generated card is a battle card; the Bash from the deck is left out of the
            // check.
            Assert.All(Hand.Where(card => card.CardDescriptor != Card("Bash")), card => Assert.Equal(CardInstanceType.BattleCard, card.CardInstanceType));
        }

        /// <summary>
        /// Runs the selector on a hand of five Strikes without a list for the selected cards; gives
        /// the cards it leaves.
        /// </summary>
        private List<CardInstance> SelectWithoutSelectedList(CardsSelector selector)
        {
            CardDescriptor strike = Card("Strike");
            var knight = PlaceHero("Knight", 0, 1, strike, strike, strike, strike, strike);
            StartBattle(new[] { knight }, Place<Monster>("Goblin", 5, 1));
            var unselected = new List<CardInstance>();
            // A context for the Knight playing the first Strike in the hand, with no target.
            CardEffectContext context = CardEffectContext.CreateCardEffectContext(new CardLogic(Hand[0]), knight, null, battleManager);
            // No list is passed for the selected cards; only the last list, for the cards left, is
            // given.
            UniTask select = selector.SelectCards(context, null, null, unselected);
            // The selection is asynchronous, so frames run until its task leaves Pending, for at
            // most 600 frames.
            Assert.True(FrameLoop.RunUntil(() => select.Status != UniTaskStatus.Pending, 600));
            // GetResult rethrows any exception the selection raised.
            select.GetAwaiter().GetResult();
            return unselected;
        }

        [Fact]
        public void ARandomSelectionWithoutASelectedListLeavesTheOtherCards()
        {
            // Four cards left out of five means one card was selected.
            Assert.Equal(4, SelectWithoutSelectedList(new RandomCardsFromHand()).Count);
        }

        [Fact]
        public void APlayersSelectionWithoutASelectedListLeavesTheOtherCards()
        {
            var selector = new SelectCardsFromHand();
            // Reflection sets the private selectionText to an empty LocalizedString for the
            // selector to show.
            typeof(CardsSelectorWithUserSelection).GetField("selectionText", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(selector, new LocalizedString());
            Assert.Equal(4, SelectWithoutSelectedList(selector).Count);
        }

        [Fact]
        public void DrawAndChooseLeavesDiscardsOrExhaustsTheCardsNotChosen()
        {
            string drawAndChoose = "[ { \"$type\": \"CardEngine.CardEffect.DrawAndChoose\", \"unselectedCardBehavior\": \"{0}\", " +
                "\"cardsSelector\": { \"$type\": \"CardEngine.CardEffect.CardsSelectors.SelectCardsFromStack\", \"drawCardCount\": { \"expressionString\": \"2\" }, " +
                "\"minSelectedCardCount\": { \"expressionString\": \"1\" }, \"maxSelectedCardCount\": { \"expressionString\": \"1\" } } } ]";
            CardDescriptor back = Card("ChooseBack", drawAndChoose.Replace("{0}", "BackToOriginalStack"));
            CardDescriptor discard = Card("ChooseDiscard", drawAndChoose.Replace("{0}", "GotoDiscardStack"));
            CardDescriptor exhaust = Card("ChooseExhaust", drawAndChoose.Replace("{0}", "Exhausted"));
            CardDescriptor strike = Card("Strike"), mend = Card("Mend");
            var knight = PlaceHero("Knight", 0, 1, back, discard, exhaust, strike, strike);
            StartBattle(new[] { knight }, Place<Monster>("Goblin", 5, 1));
            // The six Mends make up the whole draw pile, because the five starting cards were
            // drawn.
            for (int i = 0; i < 6; i++)
            {
                Cards.AddCard(knight.DeckID, mend, CardDestination.Deck);
            }

            Play(back, knight);
            // Two Mends are drawn and one is chosen; the other goes back, leaving 1 in the hand
            // and 6 - 1 = 5 in the draw pile.
            Assert.Equal((1, 5, 0, 0), Counts(mend));
            Play(discard, knight);
            // Two more are drawn from the 5: one goes to the hand and one to the discard pile,
            // leaving 3.
            Assert.Equal((2, 3, 1, 0), Counts(mend));
            Play(exhaust, knight);
            // The last draw takes two more: one goes to the hand and one is exhausted, leaving 1
            // in the draw pile.
            Assert.Equal((3, 1, 1, 1), Counts(mend));
        }
    }
}
