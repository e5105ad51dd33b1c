/*
 * Exercises CardsManager's draw pile, hand and discard pile without a scene. StartBattle builds
 * the decks manager and a Battle object with attributes, cards and battle managers, fills a fresh
 * deck with count cards, each its own descriptor, and starts the battle on that deck. Run steps
 * frames until a UniTask settles and requires it to succeed, so every async pile operation is
 * awaited the same way before the counts are read.
 */
using System.Collections.Generic;
using CardEngine;
using Cysharp.Threading.Tasks;
using EVROLIN;
using GameplayAttributes;
using UnityEngine;
using UnityEngine.Localization;
using Xunit;

namespace Game.Tests
{
    public class CardsTests
    {
        private DecksManager decksManager;
        private CardsManager cardsManager;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test has its own deck ID.
        /// </summary>
        private readonly DeckID deck = DeckID.Generate();

        /// <summary>
        /// The scene's managers, and a deck of count cards, each its own kind, whose cards make the
        /// draw pile of the battle.
        /// </summary>
        private List<CardDescriptor> StartBattle(int count)
        {
            // Resetting the frame loop first leaves no objects or frames from an earlier test.
            FrameLoop.Reset();
            decksManager = new GameObject("Decks").AddComponent<DecksManager>();
            var battle = new GameObject("Battle");
            battle.AddComponent<AttributesComponent>();
            cardsManager = battle.AddComponent<CardsManager>();
            battle.AddComponent<Battle.BattleManager>();

            var cards = new List<CardDescriptor>();
            for (int i = 0; i < count; i++)
            {
                var card = ScriptableObject.CreateInstance<CardDescriptor>();
                // Distinct names and descriptors let the per-descriptor counts below pick out a
                // single card.
                card.name = "Card" + i;
                cards.Add(card);
                decksManager.AddCardToDeck(deck, card, CardInstanceType.PermanentCard);
            }
            cardsManager.StartBattle(new[] { deck });
            return cards;
        }

        private static void Run(UniTask task)
        {
            // A task still pending after 600 frames fails here; a faulted or canceled one fails on
            // the status check.
            Assert.True(FrameLoop.RunUntil(() => task.Status != UniTaskStatus.Pending, 600));
            Assert.Equal(UniTaskStatus.Succeeded, task.Status);
        }

        [Fact]
        public void DrawingPastTheDrawPileShufflesTheDiscardPileBack()
        {
            StartBattle(5);
            Run(cardsManager.DrawCards(4));
            // Five cards, four drawn: four in hand, one left in the draw pile.
            Assert.Equal((4, 1), (cardsManager.CountCardsInHand(), cardsManager.CountCardsInDeck()));

            Run(cardsManager.DiscardHand(new List<CardInstance>()));
            Assert.Equal((0, 4), (cardsManager.CountCardsInHand(), cardsManager.CountCardsInDiscard()));

            // The last card of the draw pile, then three of the shuffled discard pile.
            Run(cardsManager.DrawCards(4, deck));
            // The discard's four shuffled back make a pile of four, three are drawn and one
            // remains: hand 4, deck 1, discard 0.
            Assert.Equal((4, 1, 0), (cardsManager.CountCardsInHand(), cardsManager.CountCardsInDeck(), cardsManager.CountCardsInDiscard()));

            // Only the draw pile was asked for, and it has no card of another deck.
            Run(cardsManager.DrawCards(1, DeckID.Generate(), null, true));
            Assert.Equal(4, cardsManager.CountCardsInHand());
        }

        [Fact]
        public void ACardDrawnIntoAFullHandGoesToTheDiscardPile()
        {
            List<CardDescriptor> cards = StartBattle(12);
            var drawn = new List<CardInstance>();
            // Eleven draws into a hand that holds ten: the callback sees only the ten that reached
            // the hand.
            Run(cardsManager.DrawCards(11, onCardDrawn: drawn.Add));

            Assert.True(cardsManager.IsHandFull());
            Assert.Equal(10, drawn.Count);
            // Of twelve cards, ten are in hand, the eleventh went straight to the discard pile and
            // one is still in the draw pile.
            Assert.Equal((10, 1, 1), (cardsManager.CountCardsInHand(), cardsManager.CountCardsInDiscard(), cardsManager.CountCardsInDeck()));
            CardInstance discarded = new List<CardInstance>(cardsManager.EnumerateCardInDiscard())[0];
            Assert.DoesNotContain(discarded, drawn);
            // Each descriptor is unique, so a count of 1 in the discard and 0 in hand points to
            // the one card the hand refused.
            Assert.Equal(1, cardsManager.CountCardsInDiscard(discarded.CardDescriptor, deck));
            Assert.Equal(0, cardsManager.CountCardsInHand(discarded.CardDescriptor));
            Assert.Contains(discarded.CardDescriptor, cards);
        }

        [Fact]
        public void EphemeralCardsAreDiscardedAtTheEndOfTheTurnForTheBattle()
        {
            StartBattle(4);
            // As Draw does with addEpehemeral: the drawn cards are ephemeral for one battle.
            Run(cardsManager.DrawCards(2, default, null, false, card =>
                card.AttributesComponent.AddModifier(new BoolModifier(GlobalSettings.GameplayAttributes.ephemeral, true, Modifier.Target.CurrentValue, LifeSpan.NumberOfBattles, 1))));
            Run(cardsManager.DrawCards(2));
            var ephemeralCards = new List<CardInstance>(cardsManager.EnumerateCardInHands()).FindAll(card => card.Ephemeral);
            // Only the two cards of the first draw got the modifier; the second draw added two
            // plain cards.
            Assert.Equal(2, ephemeralCards.Count);

            Run(cardsManager.DiscardEphemeralCardsInHand(default));
            Assert.Equal(2, cardsManager.CountCardsInHand());
            // The discard holds just the ephemeral cards, in the order they were drawn.
            Assert.Equal(ephemeralCards, cardsManager.EnumerateCardInDiscard());
            Assert.DoesNotContain(cardsManager.EnumerateCardInHands(), card => card.Ephemeral);

            cardsManager.EndBattle();
            Assert.Equal(0, cardsManager.CountCardsInDiscard());
            // The modifier lasts one battle, so after EndBattle the discard is empty and no card
            // of the deck is still ephemeral.
            Assert.DoesNotContain(decksManager.EnumerateCards(deck), card => card.Ephemeral);
        }

        [Fact]
        public void AnActiveDiscardSummaryIsWrittenWithoutAPreviewBattle()
        {
            StartBattle(1);
            new GameObject("Characters").AddComponent<CharactersManager>();
            var activeDiscard = Resources.Load<ActiveDiscardDescriptor>("ActiveDiscards/DrawOne");
            var args = new Dictionary<string, string>();
            var summary = new LocalizedString(activeDiscard.summary.TableReference, activeDiscard.summary.TableEntryReference) { Arguments = new object[] { args } };

            // The summary holds the args dictionary as its argument, so it must be filled here
            // before the string is resolved.
            activeDiscard.PrepareSmartStringArgs(summary, args, cardsManager);

            Assert.Equal("Discard it to draw 1 card.", summary.GetLocalizedString());
        }
    }
}
