using System.Collections.Generic;
using CardEngine.CardEffect;
using CardEngine.CardTarget;
using CardEngine.CardUser;
using GameplayAttributes;
using UnityEngine;
using UnityEngine.Localization;

namespace CardEngine
{
    /// <summary>
    /// A card as designed: its texts and art, who may use it, how it targets, what it does. The
    /// cards of the decks are CardInstances made from it.
    /// </summary>
    public class CardDescriptor : ScriptableObject
    {
        [SerializeField] private LocalizedString cardName;
        [SerializeField] private LocalizedString cardSummary;
        [SerializeField] private CardRarity rarity;
        [SerializeField] private CardCategory cardCategory;
        [SerializeField] private Sprite cardPicture;
        [SerializeField] private bool cardFrame = true;

        [SerializeReference] private CardUserBase cardUser;
        [SerializeReference] private CardTargetBase cardTarget;
        [SerializeReference] private List<CardEffectBase> cardEffects = new List<CardEffectBase>();

        /// <summary>
        /// Base values of the card's own attributes, e.g. ephemeral.
        /// </summary>
        [SerializeField] private List<AttributeBaseValue> attributes = new List<AttributeBaseValue>();
        [SerializeField] private bool exhaust;
        [SerializeField] private bool surplus;
        [SerializeField] private bool fast;

        /// <summary>
        /// How many times a card of this kind can be upgraded.
        /// </summary>
        [SerializeField] private int maxUpgradeLevel = 1;

        public LocalizedString CardName => cardName;
        public LocalizedString CardSummary => cardSummary;
        public CardRarity Rarity => rarity;
        public CardCategory CardCategory => cardCategory;
        public Sprite CardPicture => cardPicture;
        public bool CardFrame => cardFrame;

        public CardUserBase CardUser => cardUser;
        public CardTargetBase CardTarget => cardTarget;
        public IReadOnlyList<CardEffectBase> CardEffects => cardEffects;

        public IReadOnlyList<AttributeBaseValue> Attributes => attributes;
        public bool Exhaust => exhaust;
        public bool Surplus => surplus;
        public bool Fast => fast;
        public int MaxUpgradeLevel => maxUpgradeLevel;
    }
}
