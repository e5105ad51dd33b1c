/*
 * Base fixture of the battle tests: the constructor resets the frame loop, adds the manager
 * components to a "Managers" object and instantiates the Views/Battle view, whose grid and
 * BattleManager the tests then use. Helpers place characters from views on grid cells, give heroes
 * decks of permanent cards, start a battle and play cards. Starting and playing both run frames
 * through FrameLoop.RunUntil until the awaited state is reached, and the test fails if it is not
 * reached within the limit. StartBattle with a card name gives the hero its deck before the battle
 * begins.
 */
using System.Collections.Generic;
using System.Linq;
using Battle;
using CardEngine;
using Cysharp.Threading.Tasks;
using EVROLIN;
using EVROLIN.Navigation;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The game's managers and the 6x4 grid of Views/Battle (water on the cells (3,0), (3,1), (4,1)
    /// and (3,2)), heroes with their decks and Goblins placed on its cells; the cards are played
    /// from the hand in the heroes' turn.
    /// </summary>
    public abstract class BattleGridTests
    {
        protected readonly NavigationGridComponentBase grid;
        public readonly BattleManager battleManager;

        /// <summary>
        /// Passing false leaves the PrefabPools component out, for tests that run without it.
        /// </summary>
        protected BattleGridTests(bool pools = true)
        {
            FrameLoop.Reset();
            var scene = new GameObject("Managers");
            scene.AddComponent<DecksManager>();
            scene.AddComponent<CharactersManager>();
            scene.AddComponent<CollisionManager>();
            if (pools)
            {
                scene.AddComponent<PrefabPools>();
            }
            // Resources.Load returns the view marked as a template; the tests work only on the
            // instance from Instantiate, and look up its BattleManager among its children.
            grid = Object.Instantiate(Resources.Load<GameObject>("Views/Battle")).GetComponent<NavigationGridComponentBase>();
            battleManager = grid.GetComponentInChildren<BattleManager>();
        }

        /// <summary>
        /// Read anew at each access, so Hand[0] is the first card in hand at that moment.
        /// </summary>
        public List<CardInstance> Hand => battleManager.CardsManager.EnumerateCardInHands().ToList();

        protected T Place<T>(string view, int x, int y) where T : Character
        {
            // Each call makes a fresh copy of the view, while Resources.Load keeps returning the
            // one template loaded for that path.
            var character = Object.Instantiate(Resources.Load<GameObject>("Views/" + view)).GetComponent<T>();
            character.GetComponent<LocomotionComponent>().SnapToCell(Cell(x, y));
            return character;
        }

        protected NavigationNode Cell(int x, int y) => grid.GetNavigationNode(new GridNodeID(x, y));

        protected Hero PlaceHero(string view, int x, int y, params CardDescriptor[] deck)
        {
            var hero = Place<Hero>(view, x, y);
            GiveDeck(hero, deck);
            return hero;
        }

        private static void GiveDeck(Hero hero, IEnumerable<CardDescriptor> deck)
        {
            hero.DeckID = DeckID.Generate();
            foreach (CardDescriptor card in deck)
            {
                // Every card goes in as a PermanentCard through the DecksManager that the
                // constructor added to the scene.
                GameManagers.GetManager<DecksManager>().AddCardToDeck(hero.DeckID, card, CardInstanceType.PermanentCard);
            }
        }

        protected void StartBattle(Hero[] heroes, params Monster[] monsters)
        {
            battleManager.StartBattle(heroes, monsters);
            // StartBattle only begins the battle; frames must run until the heroes' turn, and not
            // reaching it within 600 fails the test.
            Assert.True(FrameLoop.RunUntil(() => battleManager.IsInPhase(TurnPhase.HeroesTurn), 600));
        }

        /// <summary>
        /// Starts the battle of the hero, whose deck is made of the card only, against the goblins.
        /// </summary>
        protected void StartBattle(Hero hero, string card, params Monster[] goblins)
        {
            // With every card of the deck the same, any card drawn is this one, so Hand[0] in Play
            // is always it.
            GiveDeck(hero, Enumerable.Repeat(Resources.Load<CardDescriptor>("Cards/" + card), 6));
            StartBattle(new[] { hero }, goblins);
        }

        protected bool Play(CardInstance card, ICharacter user, ICharacter target, int frames = 600)
        {
            // A null target sends no TargetList at all, for cards played without one.
            UniTask<bool> play = new CardLogic(card).Play(user, target != null ? new TargetList(new Target(target)) : null, battleManager);
            // The play is asynchronous: frames run until it leaves Pending, so GetResult below
            // does not block, and a faulted play rethrows its exception here.
            Assert.True(FrameLoop.RunUntil(() => play.Status != UniTaskStatus.Pending, frames));
            return play.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Plays the first card in hand with the longer limit of 1200 and requires the play to
        /// succeed.
        /// </summary>
        protected void Play(Hero hero, ICharacter target) => Assert.True(Play(Hand[0], hero, target, 1200));
    }
}
