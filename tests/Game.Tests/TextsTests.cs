/*
 * Checks the texts that cards produce in the start scene. A TextsScene is a field of TextsTests,
 * so xUnit builds a fresh one for every test. It places and registers a Knight, places a Goblin,
 * starts a battle with Strike cards and keeps the battle's preview manager. Show sets a card's own
 * display up from its instance and runs a frame before its labels are read, and Text reads one
 * named label. The tests cover names, summaries filled from smart-string arguments, help topics,
 * hero badges, and an active discard driven through the battle's cards manager until its task
 * completes.
 */
using System.Collections.Generic;
using System.Linq;
using Battle;
using CardEngine;
using Cysharp.Threading.Tasks;
using EVROLIN;
using EVROLIN.GameUI;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The scene of the start, with its preview battle: a Knight (sword of 4) with a deck of six
    /// Strikes, and a Goblin (8 life) next to him; the battle is in the heroes' turn.
    /// </summary>
    public class TextsScene : BattleGridTests
    {
        public readonly PreviewBattleManager preview;
        public readonly Hero knight;
        public readonly Monster goblin;

        public TextsScene() : base(pools: false)
        {
            // The preview manager is used later to fill card summaries with the user's numbers.
            preview = battleManager.BattlePreview.GetComponent<PreviewBattleManager>();
            knight = Place<Hero>("Knight", 1, 1);
            goblin = Place<Monster>("Goblin", 2, 1);
            // The Knight is registered with the characters manager before the battle starts.
            GameManagers.GetManager<CharactersManager>().RegisterCharacter(knight);
            StartBattle(knight, "Strike", goblin);
        }

        public CardInstance AddCard(string card)
        {
            // Adds a permanent copy of the named card to the Knight's deck and returns the new
            // instance.
            return GameManagers.GetManager<DecksManager>().AddCardToDeck(knight.DeckID, Resources.Load<CardDescriptor>("Cards/" + card), CardInstanceType.PermanentCard);
        }
    }

    public class TextsTests
    {
        private readonly TextsScene scene = new TextsScene();

        private CardDisplay Show(CardInstance card)
        {
            // Uses the CardDisplay already on the card's GameObject. Calling Show twice sets up
            // the same display twice.
            CardDisplay display = card.gameObject.GetComponent<CardDisplay>();
            display.Setup(card);
            FrameLoop.RunFrame();
            return display;
        }

        private static string Text(CardDisplay display, string child) => display.transform.Find(child).GetComponent<TextMeshProUGUI>().text;

        [Fact]
        public void ACardShowsItsNameItsSummaryWithTheNumbersOfItsUserAndItsHelpTopics()
        {
            CardDisplay display = Show(scene.Hand[0]);
            // With the Knight's representation and the preview, {damage} becomes his sword's 4.
            // Without them the placeholder stays, as the next test shows.
            display.UpdateCardSummaryArgs(scene.knight.MentalRepresentation, null, scene.preview);

            Assert.Equal("Strike", Text(display, "Name"));
            Assert.Equal("Deal <color=red>4</color> damage to a monster within 1 cell.", Text(display, "Summary"));

            var helps = new HelpDataCollection();
            scene.Hand[0].CollectHelpData(helps);
            Assert.Equal(new[] { "Weapon damage: the damage of the weapon the hero uses." }, helps.Select(help => help.description.GetLocalizedString()));
        }

        [Fact]
        public void ACardForOneHeroShowsOneBadgeWhenItIsSetUpAgain()
        {
            CardInstance card = scene.Hand[0];
            // The card is restricted to the Knight and set up twice. The badge container then
            // holds its template plus exactly one real badge, not two.
            card.AddMandatoryUser(scene.knight);
            Show(card);
            CardDisplay display = Show(card);

            Transform badges = display.transform.Find("HeroBadges");
            Assert.Single(badges.Cast<Transform>(), badge => badge.name != "BadgeTemplate");
        }

        [Fact]
        public void ASmartArgumentTheGameDoesNotGiveStaysAsWrittenInTheEntry()
        {
            // Without a user, a weapon's damage is unknown: only the range is filled.
            CardDisplay display = Show(scene.Hand[0]);
            Assert.Equal("Deal {damage} damage to a monster within 1 cell.", Text(display, "Summary"));

            var text = new LocalizedString(new UnityEngine.Localization.Tables.TableReference { TableCollectionName = "Cards" },
                new UnityEngine.Localization.Tables.TableEntryReference { Key = "Focus_Summary" });
            // The Focus entry renders as "Draw 2 card.": it uses the card argument and ignores
            // damage.
            text.Arguments = new object[] { new Dictionary<string, string> { ["card"] = "2", ["damage"] = "9" } };
            Assert.Equal("Draw 2 card.", text.GetLocalizedString());
        }

        [Fact]
        public void AnActiveDiscardDiscardsTheCardThenRunsTheEffectsItsValueSelects()
        {
            CardsManager cardsManager = scene.battleManager.CardsManager;
            CardInstance focus = scene.AddCard("Focus");
            cardsManager.AddCardToHand(focus);
            // Only the Focus added here has an active discard descriptor; the Strike at hand index
            // 0 has none.
            ActiveDiscardDescriptor activeDiscard = focus.GetActiveDiscardDescriptor();
            var args = new Dictionary<string, string>();
            var summary = new LocalizedString(activeDiscard.summary.TableReference, activeDiscard.summary.TableEntryReference) { Arguments = new object[] { args } };
            // PrepareSmartStringArgs fills the same dictionary the summary holds as its argument,
            // so the text renders with a draw count of 1.
            activeDiscard.PrepareSmartStringArgs(summary, args, cardsManager);
            Assert.Equal("Discard it to draw 1 card.", summary.GetLocalizedString());
            Assert.Null(scene.Hand[0].GetActiveDiscardDescriptor());

            // The discard runs as a UniTask, so frames are stepped until it leaves Pending, for at
            // most 600 frames.
            UniTask discard = cardsManager.ActiveDiscardCard(focus);
            Assert.True(FrameLoop.RunUntil(() => discard.Status != UniTaskStatus.Pending, 600));

            // Afterwards the discard pile holds only Focus, the hand holds 6 cards and the deck is
            // empty.
            Assert.Equal(new[] { focus }, cardsManager.EnumerateCardInDiscard());
            Assert.Equal(6, scene.Hand.Count);
            Assert.Empty(cardsManager.EnumerateCardInDeck());
        }
    }
}
