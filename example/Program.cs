// The start: plays the Unity player's part. It builds the run's scene from the shipped data (Run.cs: the managers, the
// island, the heroes of the run, two goblins), runs the frame loop, and gives the player's input with fixed choices:
// in the heroes' turn each hero plays the first playable card on its first valid target until none is left.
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
		BattleManager battleManager = StartRun(out Hero[] heroes, out Monster[] goblins);
		if (battleManager == null)
		{
			Quit();
			return;
		}
		var grid = battleManager.NavigationGridComponent;
		var decksManager = GameManagers.GetManager<DecksManager>();
		goblins = AddBomber(grid, goblins);
		SetUpMovementAndPropagation(grid, decksManager, heroes[0], heroes[1]);
		GivePileCards(decksManager, battleManager, heroes[0], heroes[1]);
		AddDebugTools(GameManagers.GetManager<CharactersManager>().gameObject);
		battleManager.onBattleEnd.AddListener(result => Console.WriteLine("Battle over: " + result));
		StartBattleInSector(battleManager, heroes, goblins);
		for (int turn = 1; turn <= MaxTurns; turn++)
		{
			FrameLoop.RunUntil(() => !battleManager.IsInBattle() || battleManager.IsInPhase(TurnPhase.HeroesTurn), 100000);
			if (!battleManager.IsInBattle())
			{
				break;
			}
			Console.WriteLine($"-- Turn {turn}: hand {string.Join(", ", battleManager.CardsManager.EnumerateCardInHands().Select(c => c.CardDescriptor.name))}");
			PrintHand(battleManager, heroes[0], heroes[1]);
			ActiveDiscardOnce(battleManager);
			if (turn == 1)
			{
				ShowScreens(battleManager, heroes[0], heroes[1], goblins[0]);
			}
			foreach (Hero hero in heroes)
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
		EndRun(battleManager);
		Quit();
	}

	private static T Place<T>(NavigationGridComponentBase grid, string view, string name, int x, int y) where T : Character
	{
		var character = Object.Instantiate(Resources.Load<GameObject>("Views/" + view)).GetComponent<T>();
		character.name = name;
		character.GetComponent<LocomotionComponent>().SnapToCell(grid.GetNavigationNode(new GridNodeID(x, y)));
		Watch(character);
		return character;
	}

	private static void Watch(Character character)
	{
		var life = character.LifeComponent;
		life.onDamage.AddListener(damage => Console.WriteLine($"{character.name} takes {damage} damage ({life.Life}/{life.MaxLife})"));
		life.onDie.AddListener(() => Console.WriteLine($"{character.name} dies"));
	}

	/// <summary>
	/// Adds the cards to the hero's deck (a new deck for a hero with none).
	/// </summary>
	private static void GiveDeck(DecksManager decksManager, Hero hero, params string[] cards)
	{
		if (hero.DeckID == default)
		{
			hero.DeckID = DeckID.Generate();
		}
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
