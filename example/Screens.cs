// The screens of the start: after the first turn's draw the player opens, as the game's buttons would, the card
// details of the first card in hand and its upgrade preview, a Goblin's character panel, the hero details of the Knight, the weapon details of the Mage's wand and the deck transfer from
// the Mage to the Knight (answered "keep"); each screen prints its texts and its buttons. The health bars over the
// characters print their own changes.
using System;
using System.Linq;
using Battle;
using CardEngine;
using EVROLIN;
using EVROLIN.GameUI;
using EVROLIN.Progression;
using GameUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Program
{
	private static void ShowScreens(BattleManager battleManager, Hero knight, Hero mage, Monster goblin)
	{
		if (GameManagers.TryGetManager<PrefabPreviewManager>() == null)
		{
			new GameObject("PrefabPreviewManager").AddComponent<PrefabPreviewManager>();
		}

		// The first card in hand, clicked: its details, then its upgrade preview from the details' button.
		CardInstance card = battleManager.CardsManager.EnumerateCardInHands().First();
		var cardDetails = Popup.CreateAndOpen(Resources.Load<CardDetailsPopup>("Views/UI/CardDetailsPopup"), new CardDetailsPopupParameters { cardDisplay = card.gameObject.GetComponent<CardDisplay>() });
		PrintScreen("Card details", cardDetails.gameObject);
		Console.WriteLine("Discovered cards: " + string.Join(", ", GameManagers.GetManager<ProgressionManager>().GlobalSaveData.discoveredCards));
		Console.WriteLine("The player clicks Preview upgrade");
		cardDetails.GetComponentInChildren<Button>().onClick.Invoke();
		var upgradePreview = Object.FindObjectOfType<UpgradeCardPreviewPopup>();
		PrintScreen("Upgrade preview", upgradePreview.gameObject);
		upgradePreview.Close();
		cardDetails.Close();

		// The battle's character panel shows the character the player clicks: a Goblin, then the Knight, whose details
		// button opens the hero details.
		var panel = Object.Instantiate(Resources.Load<CharacterInformation>("Views/UI/CharacterInformation"));
		panel.DisplayCharacterInformation(goblin, showStatsPanel: true);
		PrintScreen("Character panel", panel.gameObject);
		panel.DisplayCharacterInformation(knight);
		var heroDetails = Popup.CreateAndOpen(Resources.Load<HeroDetailsPopup>("Views/UI/HeroDetailsPopup"), new HeroDetailsPopup.PopupParameters { characterInformation = panel });
		PrintScreen("Hero details", heroDetails.gameObject);
		heroDetails.Close();
		Object.Destroy(panel.gameObject);

		var wand = new GameObject("Wand display").AddComponent<WeaponDisplay>();
		wand.HeroWeapon = (HeroWeapon)mage.RightHandWeapon;
		var weaponDetails = Popup.CreateAndOpen(Resources.Load<WeaponDetailsPopup>("Views/UI/WeaponDetailsPopup"), new WeaponDetailsPopupParameters { weaponDisplay = wand, showEquipButton = true });
		PrintScreen("Weapon details", weaponDetails.gameObject);
		weaponDetails.Close();
		Object.Destroy(wand.gameObject);

		var deckTransfert = Popup.CreateAndOpen(Resources.Load<DeckTransfertPopup>("Views/UI/DeckTransfertPopup"), new DeckTransfertPopup.Parameters
		{
			sourceHero = mage,
			destHero = knight,
			acceptAction = transfer => Console.WriteLine("Deck transfer answered: " + (transfer ? "transfer" : "keep")),
		});
		PrintScreen("Deck transfer", deckTransfert.gameObject);
		Console.WriteLine("The player clicks Keep");
		deckTransfert.transform.Find("Keep").GetComponent<Button>().onClick.Invoke();
	}

	/// <summary>
	/// The texts and buttons a screen shows, in the order of its tree; a greyed-out part is marked.
	/// </summary>
	private static void PrintScreen(string title, GameObject screen)
	{
		// The screen is drawn at the end of the frame, once what it replaced is destroyed.
		FrameLoop.RunFrame();
		Console.WriteLine($"== {title}");
		PrintShown(screen.transform);
	}

	private static void PrintShown(Transform node)
	{
		if (!node.gameObject.activeInHierarchy)
		{
			return;
		}
		var button = node.GetComponent<Button>();
		if (button != null)
		{
			Console.WriteLine($"  [{node.GetComponentInChildren<TextMeshProUGUI>()?.text}]" + (button.interactable ? "" : " (disabled)"));
			return;
		}
		// A card row of a deck: its name (some cards have no text yet) and whether it is greyed out.
		var row = node.GetComponent<CanvasGroup>();
		if (row != null)
		{
			string name = node.GetComponentInChildren<TextMeshProUGUI>().text;
			Console.WriteLine("  card " + (name != "" ? name : "(no name)") + (row.alpha < 1f ? " (greyed out)" : ""));
			return;
		}
		var text = node.GetComponent<TextMeshProUGUI>();
		if (text != null && text.text != "")
		{
			Console.WriteLine("  " + text.text);
		}
		foreach (Transform child in node)
		{
			PrintShown(child);
		}
	}
}
