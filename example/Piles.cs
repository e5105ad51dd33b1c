// The start, card-pile and flow effects: the heroes' decks get cards that draw and choose, discard, exhaust, generate,
// copy and upgrade cards, and cards that branch, loop, go over the monsters, hit an area, return early, read the
// blackboard and add weapon damage; a Goblin Bomber blasts and kills itself. The log shows what each card did to the
// piles. The player's choice of cards is the first cards offered.
using System;
using System.Collections.Generic;
using System.Linq;
using Battle;
using CardEngine;
using CardEngine.CardEffect;
using EVROLIN;
using EVROLIN.Navigation;

public static partial class Program
{
	private static void GivePileCards(DecksManager decksManager, BattleManager battleManager, Hero knight, Hero mage)
	{
		GiveDeck(decksManager, knight, "Insight", "Sharpen", "Flurry", "Mirror", "SecondWind", "CallToArms", "Bash", "RecklessBlow", "HeavyStrike", "Shockwave");
		GiveDeck(decksManager, mage, "ArcaneVolley");
		battleManager.CardsManager.CardsSelectionHandler = (cards, minCount, maxCount) =>
		{
			List<CardInstance> chosen = cards.Take(minCount).ToList();
			Console.WriteLine($"  offered {Names(cards)}, chosen {Names(chosen)}");
			return chosen;
		};
	}

	private static Monster[] AddBomber(NavigationGridComponentBase grid, Monster[] goblins)
	{
		return goblins.Append(Place<Monster>(grid, "GoblinBomber", "Goblin Bomber", 5, 0)).ToArray();
	}

	/// <summary>
	/// Where every card is, and its upgrade level, before a card is played.
	/// </summary>
	private static Dictionary<CardInstance, (string pile, int level)> Piles(BattleManager battleManager)
	{
		CardsManager cardsManager = battleManager.CardsManager;
		var piles = new Dictionary<CardInstance, (string, int)>();
		foreach (var (pile, cards) in new[] { ("hand", cardsManager.EnumerateCardInHands()), ("draw", cardsManager.EnumerateCardInDeck()),
			("discard", cardsManager.EnumerateCardInDiscard()), ("exhaust", cardsManager.EnumerateCardInExhaust()) })
		{
			foreach (CardInstance card in cards)
			{
				piles[card] = (pile, card.GetUpgradeLevel());
			}
		}
		return piles;
	}

	/// <summary>
	/// Prints the cards the play drew, discarded, exhausted, made and upgraded.
	/// </summary>
	private static void LogPiles(Dictionary<CardInstance, (string pile, int level)> before, CardInstance played, BattleManager battleManager)
	{
		var after = Piles(battleManager);
		string made = played.CardDescriptor.CardEffects.Any(effect => effect is DuplicateCards) ? "copied" : "generated";
		Log("drawn", after.Where(card => card.Value.pile == "hand" && before.ContainsKey(card.Key) && before[card.Key].pile != "hand"));
		Log("discarded", after.Where(card => card.Key != played && card.Value.pile == "discard" && before.ContainsKey(card.Key) && before[card.Key].pile != "discard"));
		Log("exhausted", after.Where(card => card.Value.pile == "exhaust" && before.ContainsKey(card.Key) && before[card.Key].pile != "exhaust"));
		Log(made, after.Where(card => !before.ContainsKey(card.Key)));
		Log("upgraded", after.Where(card => before.ContainsKey(card.Key) && card.Value.level > before[card.Key].level));
	}

	private static void Log(string what, IEnumerable<KeyValuePair<CardInstance, (string pile, int level)>> cards)
	{
		var list = cards.ToList();
		if (list.Count > 0)
		{
			Console.WriteLine($"  {what}: " + string.Join(", ", list.Select(card => card.Key.GenerateCardNameWithUpgrade(card.Key.CardDescriptor.name) + " (" + card.Value.pile + ")")));
		}
	}

	private static string Names(IEnumerable<CardInstance> cards)
	{
		return string.Join(", ", cards.Select(card => card.CardDescriptor.name));
	}
}
