// The start: plays the Unity player's part. It builds the scene a battle stands on from the shipped data (the managers,
// the grid, two heroes with a deck each, two goblins), runs the frame loop, and gives the player's input with fixed
// choices: in the heroes' turn each hero plays the first playable card on its first valid target until none is left.
using System;
using System.Linq;
using Battle;
using CardEngine;
using Cysharp.Threading.Tasks;
using EVROLIN;
using EVROLIN.Navigation;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public static partial class Program
{
	private const int MaxTurns = 20;

	public static void Main()
	{
		Boot();
		// A fixed seed makes the shuffles, and so the run, the same every time.
		Random.InitState(1);
		var scene = new GameObject("Managers");
		var decksManager = scene.AddComponent<DecksManager>();
		var charactersManager = scene.AddComponent<CharactersManager>();
		scene.AddComponent<CollisionManager>();
		scene.AddComponent<PrefabPools>();
		var grid = Object.Instantiate(Resources.Load<GameObject>("Views/Battle")).GetComponent<NavigationGridComponentBase>();
		var battleManager = grid.GetComponentInChildren<BattleManager>();

		var knight = Place<Hero>(grid, "Knight", "Knight", 0, 1);
		var mage = Place<Hero>(grid, "Mage", "Mage", 0, 2);
		var goblins = new[] { Place<Monster>(grid, "Goblin", "Goblin 1", 5, 1), Place<Monster>(grid, "Goblin", "Goblin 2", 5, 2) };
		goblins = AddBomber(grid, goblins);
		GiveDeck(decksManager, knight, "Strike", "Strike", "Strike", "Strike", "Focus", "Mend");
		GiveDeck(decksManager, mage, "Spark", "Spark", "Spark", "Mend", "Mend", "Focus");
		SetUpMovementAndPropagation(grid, decksManager, knight, mage);
		GivePileCards(decksManager, battleManager, knight, mage);
		charactersManager.RegisterCharacter(knight);
		charactersManager.RegisterCharacter(mage);
		AddDebugTools(scene);

		battleManager.onBattleEnd.AddListener(result => Console.WriteLine("Battle over: " + result));
		battleManager.StartBattle(new[] { knight, mage }, goblins);
		for (int turn = 1; turn <= MaxTurns; turn++)
		{
			FrameLoop.RunUntil(() => !battleManager.IsInBattle() || battleManager.IsInPhase(TurnPhase.HeroesTurn), 100000);
			if (!battleManager.IsInBattle())
			{
				break;
			}
			Console.WriteLine($"-- Turn {turn}: hand {string.Join(", ", battleManager.CardsManager.EnumerateCardInHands().Select(c => c.CardDescriptor.name))}");
			PrintHand(battleManager, knight, mage);
			ActiveDiscardOnce(battleManager);
			if (turn == 1)
			{
				ShowScreens(knight, mage, goblins[0]);
			}
			foreach (Hero hero in new[] { knight, mage })
			{
				while (battleManager.IsInBattle() && PlayFirstPlayableCard(hero, battleManager))
				{
				}
			}
			if (battleManager.IsInBattle())
			{
				battleManager.RequestEndHeroesTurn();
				FrameLoop.RunUntil(() => !battleManager.IsInBattle() || battleManager.IsInPhase(TurnPhase.MonstersTurn), 100000);
			}
		}
		Console.WriteLine(battleManager.IsInBattle() ? $"No winner after {MaxTurns} turns." : "Winner: " + battleManager.Result);
	}

	private static T Place<T>(NavigationGridComponentBase grid, string view, string name, int x, int y) where T : Character
	{
		var character = Object.Instantiate(Resources.Load<GameObject>("Views/" + view)).GetComponent<T>();
		character.name = name;
		character.GetComponent<LocomotionComponent>().SnapToCell(grid.GetNavigationNode(new GridNodeID(x, y)));
		var life = character.LifeComponent;
		life.onDamage.AddListener(damage => Console.WriteLine($"{character.name} takes {damage} damage ({life.Life}/{life.MaxLife})"));
		life.onDie.AddListener(() => Console.WriteLine($"{character.name} dies"));
		return character;
	}

	private static void GiveDeck(DecksManager decksManager, Hero hero, params string[] cards)
	{
		hero.DeckID = DeckID.Generate();
		foreach (string card in cards)
		{
			decksManager.AddCardToDeck(hero.DeckID, Resources.Load<CardDescriptor>("Cards/" + card), CardInstanceType.PermanentCard);
		}
	}

	/// <summary>
	/// The player's choice: the first card in hand this hero can play, on the first valid target.
	/// </summary>
	private static bool PlayFirstPlayableCard(Hero hero, BattleManager battleManager)
	{
		foreach (CardInstance card in battleManager.CardsManager.EnumerateCardInHands().ToList())
		{
			var cardLogic = new CardLogic(card);
			if (!cardLogic.CanBePlayedBy(hero, battleManager))
			{
				continue;
			}
			TargetCandidates candidates = cardLogic.GetPotentialTargets(hero, battleManager);
			Target target = candidates.targets.FirstOrDefault();
			int lifeBefore = hero.LifeComponent.Life;
			PrintPreview(battleManager, cardLogic, hero, target);
			Console.WriteLine($"{hero.name} plays {card.CardDescriptor.name}" + (target?.character != null ? " on " + target.character.name : ""));
			var piles = Piles(battleManager);
			UniTask<bool> play = cardLogic.Play(hero, target != null ? new TargetList(target) : null, battleManager);
			FrameLoop.RunUntil(() => play.Status != UniTaskStatus.Pending, 100000);
			LogPiles(piles, card, battleManager);
			if (hero.LifeComponent.Life > lifeBefore)
			{
				Console.WriteLine($"{hero.name} heals to {hero.LifeComponent.Life}/{hero.LifeComponent.MaxLife}");
			}
			ShowDebugGUI();
			return play.GetAwaiter().GetResult();
		}
		return false;
	}
}
