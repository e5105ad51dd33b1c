/*
 * Holds the card engine's global configuration as a ScriptableObject asset: the card prefab, the
 * targeting arrow and its colors, the multi-target popup prefab, localized keyword texts,
 * drag-and-drop offsets and the active-discard table. When the asset is enabled, it subscribes to
 * each localized keyword's StringChanged event and copies the resolved text into the plain-string
 * Keywords object, so other code reads keyword text from keywords rather than from the
 * LocalizedString fields. Enabling also gives each active-discard entry a back-reference to this
 * asset, which the entry's inspector drawer uses to find activeDiscardAttribute.
 */
using System;
using System.Collections.Generic;
using EVROLIN;
using GameUI;
using GameplayAttributes;
using Arrow;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.Localization;
using UnityEngine.Serialization;

namespace CardEngine
{
	[CreateAssetMenu(fileName = "CardEngineSettings", menuName = "QuaneNo/Global Settings/Card Engine Settings")]
	public class CardEngineSettings : ScriptableObject
	{
		/// <summary>
		/// These constants only name the inspector foldout sections that group the fields below.
		/// </summary>
		private const string playcardConfigGroup = "Play Card Config";
		private const string targetModeGroup     = "Target Mode";
		private const string keywordGroup        = "Keywords";
		private const string activeDiscardGroup  = "ActiveDiscard";

		[PreviewField(150f)]  public GameObject               cardInstancePrefab;
		[Required]            public ArrowRenderer            targetArrow;
		[FoldoutGroup(targetModeGroup)]
		                      public Color                    friendlyTargetColor;
		[FoldoutGroup(targetModeGroup)]
		                      public Color                    regularTargetColor;
		[FoldoutGroup(targetModeGroup)]
		                      public Color                    invalidTargetColor;
		                      public MultiTargetsSelectionPopup multiTargetsSelectionPopupPrefab;

		[FoldoutGroup(keywordGroup), SerializeField] private LocalizedString   keywordExhaust;
		[FoldoutGroup(keywordGroup), SerializeField] private LocalizedString    keywordSurplus;
		[FoldoutGroup(keywordGroup), SerializeField] private LocalizedString   keywordEphemeral;
		[FoldoutGroup(keywordGroup), SerializeField] private LocalizedString      keywordFast;
		[FoldoutGroup(keywordGroup), SerializeField] private LocalizedString keywordCommandCard;

		[FoldoutGroup(keywordGroup), SerializeField] public LocalizedString  arrowEffectTemplateString;
		/// <summary>
		/// Its fields stay null until the matching StringChanged handler set up in OnEnable has
		/// fired.
		/// </summary>
		[FoldoutGroup(keywordGroup)] public Keywords keywords = new Keywords();
		
		[FoldoutGroup(activeDiscardGroup), Required] 
		[SerializeField] public DataEnumAttribute activeDiscardAttribute;
		/// <summary>
		/// Each entry pairs an integer value of activeDiscardAttribute with the descriptor
		/// GetActiveDiscardDescriptor returns for it.
		/// </summary>
		[FoldoutGroup(activeDiscardGroup), SerializeField] private List<ActiveDiscardConfig> activeDiscardEffects; 
		
		/// <summary>
		/// Linear search where the first matching entry wins, so a later entry with the same value
		/// is never returned. Returns null when nothing matches; for example, with entries for 1
		/// and 2, a value of 3 gives null.
		/// </summary>
		public ActiveDiscardDescriptor GetActiveDiscardDescriptor(int value) {
			foreach (ActiveDiscardConfig config in activeDiscardEffects)
				if (config.activeDiscardValue == value)
					return config.activeDiscardDescriptor;
			return null;
		}
		
		
		[FoldoutGroup(playcardConfigGroup)]
		public float playCardDropOffset = 0.2f;
		[FoldoutGroup(playcardConfigGroup)]
		public float playCardNeutralZone = 0.05f;
		[FoldoutGroup(playcardConfigGroup)]
		public float activeDiscardDropOffset = -0.1f;
		
		void OnEnable()
		{
			keywordExhaust.StringChanged += (str) =>
			{
				keywords.exhaust = str;
			};
			keywordSurplus.StringChanged += (str) =>
			{
				keywords.surplus = str;
			};
			keywordEphemeral.StringChanged += (str) =>
			{
				keywords.ephemeral = str;
			};
			keywordFast.StringChanged += (str) =>
			{
				keywords.fast = str;
			};
			keywordCommandCard.StringChanged += (str) =>
			{
				keywords.commandCard = str;
			};

			// parent is not serialized, so it has to be set again each time the asset is enabled.
			foreach (ActiveDiscardConfig config in activeDiscardEffects)
				config.parent = this;
		}
		
		public class Keywords
		{
			public string exhaust;
			public string ephemeral;
			public string commandCard;
			public string surplus;
			public string fast;
		}
		
		[Serializable]
		private class ActiveDiscardConfig
		{
			/// <summary>
			/// The drawer path on activeDiscardValue, "parent.activeDiscardAttribute", resolves
			/// through this field, so it must be set before that drawer runs.
			/// </summary>
			[NonSerialized] public CardEngineSettings parent;

			[GameplayAttributeValuePropertyDrawer("parent.activeDiscardAttribute")]
			public int activeDiscardValue;
			public ActiveDiscardDescriptor activeDiscardDescriptor;
		}
	}
}
