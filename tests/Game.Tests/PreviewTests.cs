/*
 * Tests of card previews on a TextsScene, which holds a Knight, a Goblin, their battle and a
 * preview battle. PreviewCard plays a card against the preview battle and returns a PreviewContext
 * of damages, deaths, range cells and fires. Each test checks both what was recorded and that the
 * real battle's lives, hand and props are unchanged. Further tests cover Sync dropping the cards
 * made during a preview, and a draw effect, configured by reflection, applied to both battles.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Battle;
using CardEngine;
using CardEngine.CardEffect;
using Cysharp.Threading.Tasks;
using EVROLIN;
using EVROLIN.Navigation;
using EVROLIN.WorldMap;
using ExpressionEngine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PreviewTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// scene.
        /// </summary>
        private readonly TextsScene scene = new TextsScene();

        private PreviewContext PreviewStrike()
        {
            // Previews the first card in the hand, played by the Knight against the Goblin.
            return scene.preview.PreviewCard(new CardLogic(scene.Hand[0]), scene.knight, new TargetList(new Target(scene.goblin)));
        }

        [Fact]
        public void APreviewRecordsWhatTheCardWouldDoAndLeavesTheBattleUnchanged()
        {
            List<CardInstance> hand = scene.Hand;
            var args = new Dictionary<string, string>();
            PreviewContext preview = scene.preview.PreviewCard(new CardLogic(hand[0]), scene.knight, new TargetList(new Target(scene.goblin)), args);

            // The Goblin heals 1 when hurt: the preview records the net loss.
            Assert.Equal(3, preview.Damages[scene.goblin]);
            Assert.Empty(preview.Deaths);
            // The card's text gets the hit's 4 wrapped in colour tags, while Damages holds the net
            // 3.
            Assert.Equal("<color=red>4</color>", args["damage"]);
            // The Strike's range, then the heal's.
            Vector3 goblinCell = scene.goblin.NavigationAnchor.CurrentCell.GetPosition();
            Assert.Equal(new[] { goblinCell, goblinCell }, preview.RangeCells.Select(cell => cell.GetPosition()));
            // The real Goblin keeps its 8 life and the real hand is unchanged.
            Assert.Equal(8, scene.goblin.LifeComponent.Life);
            Assert.Equal(hand, scene.Hand);

            // Each preview starts again from the battle as it stands.
            Assert.Equal(3, PreviewStrike().Damages[scene.goblin]);
        }

        [Fact]
        public void APreviewOfALethalHitRecordsTheDeathWithoutKillingTheTarget()
        {
            var died = false;
            scene.goblin.LifeComponent.onDie.AddListener(() => died = true);
            // Two real plays: 8 - 4 + 1 = 5, then 5 - 4 + 1 = 2.
            for (int i = 0; i < 2; i++)
            {
                UniTask<bool> play = new CardLogic(scene.Hand[0]).Play(scene.knight, new TargetList(new Target(scene.goblin)), scene.battleManager);
                // Frames run until each play's task completes, for at most 600 frames.
                Assert.True(FrameLoop.RunUntil(() => play.Status != UniTaskStatus.Pending, 600));
            }
            Assert.Equal(2, scene.goblin.LifeComponent.Life);

            PreviewContext preview = PreviewStrike();

            Assert.Equal(new ICharacter[] { scene.goblin }, preview.Deaths);
            // Only the 2 life the Goblin had left count as damage.
            Assert.Equal(2, preview.Damages[scene.goblin]);
            // The Goblin's death blast hits the Knight next to it: 3, less the Knight's 2 armor.
            Assert.Equal(1, preview.Damages[scene.knight]);
            Assert.Equal(2, scene.goblin.LifeComponent.Life);
            Assert.Equal(20, scene.knight.LifeComponent.Life);
            // The real onDie listener never ran, and the battle goes on.
            Assert.False(died);
            Assert.True(scene.battleManager.IsInBattle());
        }

        [Fact]
        public void APreviewBurnsAndGrowsOnCopiesOfThePropsAndLeavesThePropsUnchanged()
        {
            new GameObject("Pools").AddComponent<PrefabPools>();
            NavigationGridComponentBase grid = scene.battleManager.NavigationGridComponent;
            NavigationNode cell = grid.GetNavigationNode(new GridNodeID(2, 2));
            // A flammable crate is placed on (2, 2) through the grid's world map.
            var crate = grid.GetComponent<WorldMapComponent>().AddPrefabToWorldMap(Resources.Load<GameObject>("Views/Crate"), cell.GetPosition(), cell.GetRotation(), true).GetComponent<FlammableComponent>();
            NavigationNode bushCell = grid.GetNavigationNode(new GridNodeID(5, 1));
            grid.GetComponent<WorldMapComponent>().AddPrefabToWorldMap(Resources.Load<GameObject>("Views/Vegetation"), bushCell.GetPosition(), bushCell.GetRotation(), true);
            var firebomb = new CardLogic(scene.AddCard("Firebomb"));

            // The crate is next to the goblin, within the bomb's reach; each preview burns a fresh copy.
            for (int i = 0; i < 2; i++)
            {
                PreviewContext preview = scene.preview.PreviewCard(firebomb, scene.knight, new TargetList(new Target(scene.goblin)));
                // In each preview only the crate's cell burns.
                Assert.Equal(new[] { cell.GetPosition() }, preview.Fires.Select(fire => fire.Key.GetPosition()));
            }
            // The real crate is still idle after two previews.
            Assert.True(crate.IsIdle);

            // The growth would go round the water from the goblin to the cell below the bush; the
            // grid keeps the bush alone.
            PreviewContext growth = scene.preview.PreviewCard(new CardLogic(scene.AddCard("Overgrowth")), scene.knight, new TargetList(new Target(scene.goblin)));
            var way = new[] { (2, 1), (2, 2), (2, 3), (3, 3), (4, 3), (5, 3), (5, 2) };
            // The growth cells are compared as (x, z) grid coordinates taken from their positions.
            Assert.Equal(way, growth.RangeCells.Select(node => ((int)node.GetPosition().x, (int)node.GetPosition().z)));
            // Of the way plus (5, 1), only the bush cell carries the Vegetation flag, so the
            // preview planted nothing on the real grid.
            Assert.Equal(new[] { bushCell }, way.Append((5, 1)).Select(xy => grid.GetNavigationNode(new GridNodeID(xy.Item1, xy.Item2))).Where(node => node.HasFlag(CellFlags.Vegetation)));
        }

        [Fact]
        public void SyncDropsTheCardsMadeDuringAPreview()
        {
            PreviewCardsManager previewCards = scene.battleManager.BattlePreview;
            CardInstance made = previewCards.AddCard(scene.knight.DeckID, scene.Hand[0].CardDescriptor, CardDestination.Hand);
            // Forget drops the discard task without awaiting it.
            previewCards.DiscardCard(scene.Hand[0], DiscardType.Normal).Forget();
            Assert.Contains(made, previewCards.EnumerateCardInHands());
            // The 5 cards drawn, plus the made card, minus the discarded one, leave 5 in the
            // preview hand.
            Assert.Equal(5, previewCards.CountCardsInHand());

            // Sync with the preview config brings the preview piles back in line with the real
            // ones.
            previewCards.Sync(CardLogic.PreviewConfig);

            Assert.Equal(scene.Hand, previewCards.EnumerateCardInHands());
            Assert.Null(GameManagers.GetManager<DecksManager>().GetCardInstance(made.CardInstanceId));
            // The real hand and draw pile still hold 6 cards between them.
            Assert.Equal(6, scene.battleManager.CardsManager.CountCardsInHand() + scene.battleManager.CardsManager.CountCardsInDeck());
        }

        [Fact]
        public void APreviewOfADrawOfAGivenCardDrawsOnlyInThePreviewBattle()
        {
            var draw = new DrawSpecificCard();
            // Reflection sets the private fields: the first card in the hand as the card to draw,
            // one copy, and card as the text token.
            foreach (var (field, value) in new (string, object)[] { ("cardToDraw", scene.Hand[0].CardDescriptor), ("drawCountToken", "card"),
                ("numberOfCardsToDraw", new IntExpression<CardEffectExpressionContext>(1)) })
            {
                typeof(DrawSpecificCard).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(draw, value);
            }

            // The text of the card, as prepared on the battle, then its preview in the preview battle.
            foreach (BattleManagerBase battle in new BattleManagerBase[] { scene.battleManager, scene.preview })
            {
                // A context without targets is made for each battle and released once the effect
                // has run.
                CardEffectContext context = CardEffectContext.CreateActiveDiscardContext(battle, new TargetList(), true);
                draw.ApplyEffectImmediate(context, new PreviewContext(true, false, null, new Dictionary<string, string>()));
                CardEffectContext.ReleaseContext(context);
            }

            Assert.Equal(5, scene.Hand.Count);
            // The real hand stays at 5, while the preview battle's hand holds the one drawn card
            // more, 6.
            Assert.Equal(6, scene.battleManager.BattlePreview.CountCardsInHand());
        }
    }
}
