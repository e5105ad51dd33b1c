/*
 * Opens a detail view of a card: the popup's own display is set up from the caller's card
 * instance, and the card's help entries and a row of buttons are instantiated from templates. The
 * parameters object holds the source display, the move-button style, a move callback and any
 * custom button configs. Open reads them in one pass and fills buttonsRow with an optional
 * upgrade-preview button, then one move button per hero in the current run, then the custom
 * buttons. Move clicks go back to the caller as the popup plus the chosen deck. Opening also
 * records the card as discovered when a progression manager is present.
 */
using System;
using System.Collections.Generic;
using CardEngine;
using GameUI;
using Sirenix.OdinInspector;
using EVROLIN.Progression;
using EVROLIN.Save;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

namespace EVROLIN.GameUI
{
	
	/// <summary>
	/// Open reads this once when the popup opens; only onMoveCard is looked up again at click time,
	/// through the lambda that captures this object.
	/// </summary>
	[Serializable]
	public class CardDetailsPopupParameters : PopupParameters
	{
		public CardDisplay cardDisplay;
		/// <summary>
		/// Defaults to true, so the preview button appears unless the caller clears this flag, but
		/// only if the popup's upgradeCardPreviewPopupPrefab is also assigned.
		/// </summary>
		public bool showCardUpgradePreviewButton = true;

		/// <summary>
		/// MoveToDeck spawns buttons from moveToDeckButtonTemplate and AddToDeck from
		/// addToDeckButtonTemplate; NoButton spawns no move buttons at all.
		/// </summary>
		public enum MoveButtonsStyle
		{
			NoButton,
			AddToDeck,
			MoveToDeck
		}

		public MoveButtonsStyle moveButtonsStyle;

		/// <summary>
		/// Receives the popup and the target hero's deck. If it is null, no move buttons are
		/// spawned even when a style other than NoButton is set.
		/// </summary>
		public Action<CardDetailsPopup, DeckID> onMoveCard;

		/// <summary>
		/// Each entry becomes one button, added after the preview and move buttons; null means no
		/// custom buttons.
		/// </summary>
		public List<ButtonConfig> customButtons;

		public class ButtonConfig
		{
			public LocalizedString buttonText;
			public Action<CardDetailsPopup> onClick;
			
			/// <summary>
			/// Selects the red, green or neutral custom template; any other value logs an error and
			/// adds no button.
			/// </summary>
			public enum ButtonType
			{
				Green,
				Red,
				Neutral
			}

			public ButtonType buttonType;
			/// <summary>
			/// Copied onto the spawned Button, so false shows the button disabled.
			/// </summary>
			public bool interactable = true;
		}
	}

	public class CardDetailsPopup : PopupWithParameters<CardDetailsPopupParameters>
	{
		[SerializeField] private CardDisplay cardDisplay;
		[SerializeField] private GameObject buttonsRow;
		[SerializeField] private GameObject helpPanel;
		[SerializeField] private GameObject helpPanelContent;
		[SerializeField] private LocalizedString previewUpgradeButtonString;
		[SerializeField] private UpgradeCardPreviewPopup upgradeCardPreviewPopupPrefab;
		[SerializeField] private GameObject addToDeckButtonTemplate;
		[SerializeField] private GameObject customRedButtonTemplate;
		[SerializeField] private GameObject customGreenButtonTemplate;
		[SerializeField] private GameObject customNeutralButtonTemplate;
		[SerializeField] private GameObject moveToDeckButtonTemplate;
		[SerializeField] private GameObject removeFromDeckButtonTemplate;
		[SerializeField] private GameObject helpItemTemplate;

		private ProgressionManager progressionManager;
		private CharactersManager charactersManager;

		/// <summary>
		/// Open checks progressionManager for null before recording the discovery, so a missing
		/// manager only skips that step.
		/// </summary>
		private void Awake()
		{
			progressionManager = GameManagers.TryGetManager<ProgressionManager>();
			charactersManager =  GameManagers.TryGetManager<CharactersManager>();
		}

		public override void Open(GameObject parent, CardDetailsPopupParameters popupParameters)
		{
			// The popup shows its own CardDisplay set up from the caller's card instance; it does
			// not reuse the caller's display object.
			cardDisplay.Setup(popupParameters.cardDisplay.CardInstance);

			if (progressionManager != null)
			{
				progressionManager.GlobalSaveData.AddToDiscoveredCards(popupParameters.cardDisplay.CardDescriptor);
			}
			

			// Each help entry gets one helpItemTemplate instance under helpPanelContent. With no
			// entries, the whole help panel is hidden.
			HelpDataCollection helpDataCollection = new HelpDataCollection();
			popupParameters.cardDisplay.CardInstance.CollectHelpData(helpDataCollection);

			if (helpDataCollection.Count > 0)
			{
				foreach (var helpData in helpDataCollection)
				{
					// A help item without a LocalizeStringEvent is still instantiated and keeps
					// the template's text.
					var localizeStringEvent = Instantiate(helpItemTemplate, helpPanelContent.transform).GetComponentInChildren<LocalizeStringEvent>();
					if (localizeStringEvent != null)
					{
						localizeStringEvent.StringReference = helpData.description;
					}
				}
				helpPanel.SetActive(true);
			}
			else
			{
				helpPanel.SetActive(false);
			}

			// This is the card on the popup's own display. Its DeckId is the deck skipped when
			// move buttons are spawned.
			CardInstance instance = cardDisplay.CardInstance;

			// The preview button reuses the neutral custom template, with
			// previewUpgradeButtonString as its label.
			if (popupParameters.showCardUpgradePreviewButton && upgradeCardPreviewPopupPrefab != null)
			{
				var button = Instantiate(customNeutralButtonTemplate, buttonsRow.transform);
				if (button.TryGetComponent<Button>(out var buttonComponent))
				{
					button.GetComponentInChildren<LocalizeStringEvent>().StringReference = previewUpgradeButtonString;
					buttonComponent.onClick.AddListener(OnPreviewUpgradeClicked);
				}
			}

			// Both a style and a callback are required. The lambda adds this popup to the call, so
			// handlers get the popup along with the target deck.
			if (popupParameters.moveButtonsStyle != CardDetailsPopupParameters.MoveButtonsStyle.NoButton && popupParameters.onMoveCard != null)
			{

				GameObject buttonTemplate = popupParameters.moveButtonsStyle == CardDetailsPopupParameters.MoveButtonsStyle.MoveToDeck ? moveToDeckButtonTemplate : addToDeckButtonTemplate;
				// Passing the card's current deck skips the hero who already holds it; for
				// example, a card in hero B's deck gets buttons for every other hero.
				SpawnMoveToDeckButtons(popupParameters.cardDisplay.CardInstance, buttonTemplate, (DeckID targetDeck) => {popupParameters.onMoveCard?.Invoke(this, targetDeck);}, instance.DeckId);
			}

			if (popupParameters.customButtons != null)
			{
				foreach (CardDetailsPopupParameters.ButtonConfig buttonConfig in popupParameters.customButtons)
				{
					GameObject buttonTemplate = buttonConfig.buttonType switch
					{
						CardDetailsPopupParameters.ButtonConfig.ButtonType.Red => customRedButtonTemplate,
						CardDetailsPopupParameters.ButtonConfig.ButtonType.Green => customGreenButtonTemplate,
						CardDetailsPopupParameters.ButtonConfig.ButtonType.Neutral => customNeutralButtonTemplate,
						_ => null
					};

					// A null template logs an error, and the loop goes on with the next config.
					if (buttonTemplate != null)
					{
						var button = Instantiate(buttonTemplate, buttonsRow.transform);
						if (button.TryGetComponent<Button>(out var buttonComponent))
						{
							buttonComponent.interactable = buttonConfig.interactable;
							button.GetComponentInChildren<LocalizeStringEvent>().StringReference = buttonConfig.buttonText;
							// buttonConfig is the foreach variable, so each listener invokes its
							// own config's onClick with this popup.
							buttonComponent.onClick.AddListener(() => buttonConfig.onClick.Invoke(this));
						}
					}
					else
					{
						Debug.LogError($"Couldn't find a template for {buttonConfig.buttonType}");
					}
				}
			}

			// The row is shown only if it ended up with at least one child; for example, NoButton
			// style, no preview and no custom buttons leave it hidden.
			buttonsRow.SetActive(buttonsRow.transform.childCount > 0);
		}

		/// <summary>
		/// Opens a separate preview popup for the displayed card's descriptor; it is wired only
		/// when the preview prefab is set.
		/// </summary>
		private void OnPreviewUpgradeClicked()
		{
			UpgradeCardPreviewPopup.Parameters parameters = new UpgradeCardPreviewPopup.Parameters()
			{
				cardDescriptor = cardDisplay.CardDescriptor
			};

			Popup.CreateAndOpen(upgradeCardPreviewPopupPrefab, parameters);
		}

		/// <summary>
		/// Spawns one button per hero in the run save, skipping deckToSkip. The hero's name goes
		/// into the label's localized string as the heroName argument.
		/// </summary>
		private void SpawnMoveToDeckButtons(CardInstance cardInstance, GameObject buttonTemplate,
		                                    Action<DeckID> onButtonClick, DeckID deckToSkip = default)
		{
			// A filter of None means the card fits any hero; otherwise the hero needs at least one
			// weapon in the filter's categories.
			HeroWeapon.CategoryFlags filter = cardInstance.GetWeaponFilter();

			foreach (RunSaveData.HeroData heroData in progressionManager.RunSaveData.EnumerateHeroData())
			{
				// deckToSkip applies only when it is set, so the default DeckID skips no hero.
				if (deckToSkip.IsSet() && heroData.deckId == deckToSkip)
				{
					continue;
				}

				GameObject buttonObj = Instantiate(buttonTemplate, buttonsRow.transform);
				TextMeshProUGUI label = buttonObj.GetComponentInChildren<TextMeshProUGUI>();
				Hero hero = charactersManager.FindCharacterFromOriginalPrefab(heroData.heroPrefabGuid) as Hero;

				if (label.TryGetComponent<LocalizeStringEvent>(out var localizedLabel))
				{
					localizedLabel.StringReference.Add("heroName", hero.GetCharacterName());
					localizedLabel.StringReference.RefreshString();
				}

				if (buttonObj.TryGetComponent<Button>(out var buttonComponent))
				{
					// Heroes that fail the filter still get a visible button, but it is not
					// interactable and has no listener.
					bool addToHeroDeck = filter == HeroWeapon.CategoryFlags.None;
					if (filter != HeroWeapon.CategoryFlags.None && hero.HasAnyWeaponOf(filter))
					{
						addToHeroDeck = true;
					}

					if (addToHeroDeck)
					{
						buttonComponent.interactable = true;
						// heroData is the foreach variable, so each listener captures its own
						// hero's deckId.
						buttonComponent.onClick.AddListener(() => onButtonClick(heroData.deckId));
					}
					else
					{
						buttonComponent.interactable = false;
					}
				}
			}
		}

	}
}
