// The start's part for card texts, previews and active discard: each card in hand as its CardDisplay shows it, with the
// numbers for the hero whose deck holds it; the preview of each card on its target before it is played; and once per
// battle, the active discard of the first card in hand that has one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Battle;
using CardEngine;
using CardEngine.CardEffect;
using Cysharp.Threading.Tasks;
using EVROLIN;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;

public static partial class Program
{
	/// <summary>
	/// Set by ActiveDiscardOnce when it discards a card. Because it is static, later turns of the
	/// run do not discard again.
	/// </summary>
	private static bool activeDiscardDone;

	private static void PrintHand(BattleManager battleManager, params Hero[] heroes)
	{
		var preview = battleManager.BattlePreview.GetComponent<PreviewBattleManager>();
		foreach (CardInstance card in battleManager.CardsManager.EnumerateCardInHands())
		{
			// Each card in hand must come from one of the given heroes' decks, or First throws.
			// The owning hero's mental representation is what feeds the card's summary numbers.
			Hero hero = heroes.First(h => h.DeckID == card.DeckId);
			var display = card.gameObject.GetComponent<CardDisplay>();
			if (display.CardInstance != card)
			{
				// The view is built at its Start, on the next frame.
				display.Setup(card);
				FrameLoop.RunFrame();
			}
			// The preview battle is synced again for each card, before UpdateCardSummaryArgs reads
			// the preview manager.
			battleManager.BattlePreview.Sync(CardLogic.PreviewConfig);
			display.UpdateCardSummaryArgs(hero.MentalRepresentation, null, preview);
			Console.WriteLine($"  {hero.name}'s {Shown(display, "Name")}: {Shown(display, "Summary")}");
		}
	}

	/// <summary>
	/// A text of the card view, without its rich-text tags.
	/// </summary>
	private static string Shown(CardDisplay display, string child)
	{
		string text = display.transform.Find(child).GetComponent<TextMeshProUGUI>().text;
		// Line breaks become spaces before the tags are stripped, so "Deal <b>6</b><br>damage"
		// reads "Deal 6 damage" rather than "Deal 6damage".
		return Regex.Replace(text.Replace("<br>", " ").Replace("\n", " "), "<[^>]+>", "");
	}

	private static void PrintPreview(BattleManager battleManager, CardLogic cardLogic, Hero hero, Target target)
	{
		var preview = battleManager.BattlePreview.GetComponent<PreviewBattleManager>();
		PreviewContext result = preview.PreviewCard(cardLogic, hero, target != null ? new TargetList(target) : null);
		var changes = new List<string>();
		// Damage to the chosen target itself leaves out the name. For life 10 and damage 4 the
		// entry reads "deal 4 (10 -> 6)", with " and kill it" added when the preview lists that
		// character among the deaths.
		foreach ((ICharacter character, int damage) in result.Damages)
		{
			int life = character.LifeComponent.Life;
			string who = character == target?.character ? "" : " to " + character.name;
			changes.Add($"deal {damage}{who} ({life} -> {life - damage})" + (result.Deaths.Contains(character) ? " and kill it" : ""));
		}
		foreach ((ICharacter character, int heal) in result.Heals)
		{
			int life = character.LifeComponent.Life;
			changes.Add($"heal {character.name} by {heal} ({life} -> {life + heal})");
		}
		// Only the path's last cell is printed, as the place where the move ends.
		if (result.PathCells.Count > 0)
		{
			changes.Add($"move to {result.PathCells[result.PathCells.Count - 1]}");
		}
		changes.AddRange(result.PushDestinations.Select(cell => $"push to {cell}"));
		changes.AddRange(result.Fires.Select(fire => $"burn {fire.Key} for {fire.Value}"));
		changes.AddRange(result.Electrocutions.Select(hit => $"electrocute {hit.Key} for {hit.Value}"));
		string on = target?.character != null ? " on " + target.character.name : "";
		// When no entry was collected, the line ends "would change no life", whatever else the
		// card does.
		Console.WriteLine($"{cardLogic.CardDescriptor.name}{on} would " + (changes.Count > 0 ? string.Join(", ", changes) : "change no life"));
	}

	private static void ActiveDiscardOnce(BattleManager battleManager)
	{
		CardsManager cardsManager = battleManager.CardsManager;
		CardInstance card = cardsManager.EnumerateCardInHands().FirstOrDefault(c => c.GetActiveDiscardDescriptor() != null);
		// The flag is set only once a card is found, so turns with no such card in hand leave the
		// discard for a later turn.
		if (activeDiscardDone || card == null)
		{
			return;
		}
		activeDiscardDone = true;
		ActiveDiscardDescriptor activeDiscard = card.GetActiveDiscardDescriptor();
		var args = new Dictionary<string, string>();
		var summary = new LocalizedString(activeDiscard.summary.TableReference, activeDiscard.summary.TableEntryReference) { Arguments = new object[] { args } };
		// The same dictionary object is the localized string's argument, so what
		// PrepareSmartStringArgs puts in it is used when the summary is formatted below.
		activeDiscard.PrepareSmartStringArgs(summary, args, cardsManager);
		Console.WriteLine($"Active discard of {card.CardDescriptor.name}: \"{summary.GetLocalizedString()}\"");

		var handBefore = cardsManager.EnumerateCardInHands().ToList();
		UniTask discard = cardsManager.ActiveDiscardCard(card);
		FrameLoop.RunUntil(() => discard.Status != UniTaskStatus.Pending, 100000);
		// Cards in hand now but not in the snapshot are the drawn ones. The discarded card was in
		// the snapshot, so it never shows here.
		var drawn = cardsManager.EnumerateCardInHands().Except(handBefore).Select(c => c.CardDescriptor.name);
		Console.WriteLine($"  {card.CardDescriptor.name} goes to the discard pile ({cardsManager.CountCardsInDiscard()} there); drawn: {string.Join(", ", drawn)}");
	}
}
