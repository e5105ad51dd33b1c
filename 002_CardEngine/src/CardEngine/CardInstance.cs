using System.Collections.Generic;
using Battle;
using CardEngine.CardEffect;
using CardEngine.CardTarget;
using CardEngine.CardUser;
using EVROLIN;
using EVROLIN.GameUI;
using GameplayAttributes;
using UnityEngine;
using UnityEngine.Localization;

namespace CardEngine
{
    /// <summary>
    /// One card of a deck, made from a CardDescriptor: it carries what changes on the card during
    /// the game, its attributes, upgrades, keywords and restrictions. Its GameObject in the game is
    /// its card view, made from CardEngineSettings.cardInstancePrefab when first asked for.
    /// </summary>
    public class CardInstance
    {
        private class Upgrade
        {
            public int level;
            public LifeSpan lifeSpan;
            public int battlesLeft;
        }

        private readonly AttributesCollection attributes;
        private readonly List<Upgrade> upgrades = new List<Upgrade>();
        private readonly List<ICharacter> forbiddenUsers = new List<ICharacter>();
        private readonly List<ICharacter> mandatoryUsers = new List<ICharacter>();
        /// <summary>
        /// Null until a target is added: the card then may target only these characters.
        /// </summary>
        private List<ICharacter> allowedTargets;
        private bool exhaust;
        private GameObject view;

        public CardInstance(DeckID deckId, CardInstanceId cardInstanceId, CardDescriptor cardDescriptor, CardInstanceType cardInstanceType)
        {
            DeckId = deckId;
            CardInstanceId = cardInstanceId;
            CardDescriptor = cardDescriptor;
            CardInstanceType = cardInstanceType;
            attributes = new AttributesCollection(cardDescriptor.Attributes);
        }

        /// <summary>
        /// A copy of another card: the attributes start from the original's current values, and
        /// its added keyword, upgrades and restrictions come along.
        /// </summary>
        public CardInstance(DeckID deckId, CardInstanceId cardInstanceId, CardInstance original, CardInstanceType cardInstanceType)
        {
            DeckId = deckId;
            CardInstanceId = cardInstanceId;
            CardDescriptor = original.CardDescriptor;
            CardInstanceType = cardInstanceType;

            List<AttributeBaseValue> currentValues = new List<AttributeBaseValue>();
            foreach (AttributeBaseValue entry in CardDescriptor.Attributes)
            {
                currentValues.Add(new AttributeBaseValue { attribute = entry.attribute, baseValue = original.attributes.GetCurrentValue(entry.attribute) });
            }
            AttributeDescriptor ephemeral = GlobalSettings.GameplayAttributes.ephemeral;
            currentValues.Add(new AttributeBaseValue { attribute = ephemeral, baseValue = original.attributes.GetCurrentValue(ephemeral) });
            attributes = new AttributesCollection(currentValues);

            exhaust = original.exhaust;
            foreach (Upgrade upgrade in original.upgrades)
            {
                upgrades.Add(new Upgrade { level = upgrade.level, lifeSpan = upgrade.lifeSpan, battlesLeft = upgrade.battlesLeft });
            }
            forbiddenUsers.AddRange(original.forbiddenUsers);
            mandatoryUsers.AddRange(original.mandatoryUsers);
            if (original.allowedTargets != null)
            {
                allowedTargets = new List<ICharacter>(original.allowedTargets);
            }
        }

        public DeckID DeckId { get; }
        public CardInstanceId CardInstanceId { get; }
        public CardDescriptor CardDescriptor { get; }
        public CardInstanceType CardInstanceType { get; }

        public IAttributesComponent AttributesComponent => attributes;

        public GameObject gameObject => view != null ? view : view = Object.Instantiate(GlobalSettings.CardEngine.cardInstancePrefab);

        public LocalizedString CardName => CardDescriptor.CardName;
        public CardRarity Rarity => CardDescriptor.Rarity;
        public CardCategory CardCategory => CardDescriptor.CardCategory;
        public CardUserBase CardUser => CardDescriptor.CardUser;

        public bool Exhaust => exhaust || CardDescriptor.Exhaust;
        public bool Surplus => CardDescriptor.Surplus;
        public bool Fast => CardDescriptor.Fast;
        public bool Ephemeral => attributes.GetCurrentValue(GlobalSettings.GameplayAttributes.ephemeral);

        /// <summary>
        /// The ends of turn the card has stayed in hand since it came there.
        /// </summary>
        public int TurnsInHand { get; private set; }

        public List<ICharacter> AllowedTargets => allowedTargets;

        public void SetExhaust(bool value)
        {
            exhaust = value;
        }

        public void SetEphemeral(bool value)
        {
            attributes.AddModifier(new BoolModifier(GlobalSettings.GameplayAttributes.ephemeral, value, Modifier.Target.CurrentValue, LifeSpan.Permanent, 1));
        }

        public void IncrementTurnsInHand()
        {
            TurnsInHand++;
        }

        internal void ResetTurnsInHand()
        {
            TurnsInHand = 0;
        }

        public HeroWeapon.CategoryFlags GetWeaponFilter()
        {
            return CardUser != null ? CardUser.GetWeaponFilter() : HeroWeapon.CategoryFlags.None;
        }

        /// <summary>
        /// Adds levels for a life span: NumberOfBattles levels are lost when their battles end.
        /// </summary>
        public void UpgradeCard(int level, LifeSpan lifeSpan, int lifeSpanCount)
        {
            upgrades.Add(new Upgrade { level = level, lifeSpan = lifeSpan, battlesLeft = lifeSpanCount });
        }

        public int GetUpgradeLevel()
        {
            int level = 0;
            foreach (Upgrade upgrade in upgrades)
            {
                level += upgrade.level;
            }
            return level < CardDescriptor.MaxUpgradeLevel ? level : CardDescriptor.MaxUpgradeLevel;
        }

        public bool HasReachMaxUpgradeLevel()
        {
            return GetUpgradeLevel() >= CardDescriptor.MaxUpgradeLevel;
        }

        /// <summary>
        /// The card's name with one + per upgrade level.
        /// </summary>
        public string GenerateCardNameWithUpgrade(string cardName)
        {
            return cardName + new string('+', GetUpgradeLevel());
        }

        public void AddForbiddenUser(ICharacter character)
        {
            forbiddenUsers.Add(character.OriginalCharacter);
        }

        public void AddMandatoryUser(ICharacter character)
        {
            mandatoryUsers.Add(character.OriginalCharacter);
        }

        public bool HasUserRestriction()
        {
            return mandatoryUsers.Count > 0 || forbiddenUsers.Count > 0;
        }

        /// <summary>
        /// The heroes who may use the card: its mandatory users if it has any, else the heroes of
        /// the group, less the forbidden users.
        /// </summary>
        public List<ICharacter> GetValidUsers()
        {
            List<ICharacter> validUsers = new List<ICharacter>();
            IEnumerable<ICharacter> candidates = mandatoryUsers.Count > 0 ? mandatoryUsers : GameManagers.GetManager<CharactersManager>().Heroes;
            foreach (ICharacter candidate in candidates)
            {
                if (!forbiddenUsers.Contains(candidate.OriginalCharacter))
                {
                    validUsers.Add(candidate);
                }
            }
            return validUsers;
        }

        public void AddAllowedTarget(ICharacter character)
        {
            allowedTargets ??= new List<ICharacter>();
            allowedTargets.Add(character);
        }

        /// <summary>
        /// Fills args with the numbers of the card's text, as its targeting and its effects give
        /// them for cardUser, targets and battleManager (each may be null). Nothing is played.
        /// </summary>
        public void PrepareSmartStringArgs(LocalizedString localizedString, Dictionary<string, string> args, ICharacter cardUser, TargetList targets, BattleManagerBase battleManager)
        {
            CardLogic cardLogic = new CardLogic(this);
            CardTargetContext targetContext = CardTargetContext.Create(cardLogic, cardUser, battleManager);
            CardDescriptor.CardTarget.PrepareSmartStringArgs(args, targetContext);
            CardTargetContext.ReleaseContext(targetContext);

            CardEffectContext effectContext = CardEffectContext.CreateCardEffectContext(cardLogic, cardUser, targets, battleManager, true);
            PreviewContext previewContext = new PreviewContext(true, false, null, args, localizedString);
            foreach (CardEffectBase effect in CardDescriptor.CardEffects)
            {
                effect.ApplyEffectImmediate(effectContext, previewContext);
            }
            CardEffectContext.ReleaseContext(effectContext);
        }

        /// <summary>
        /// The help topics of the card's effects.
        /// </summary>
        public void CollectHelpData(HelpDataCollection helpDatas)
        {
            foreach (CardEffectBase effect in CardDescriptor.CardEffects)
            {
                effect.CollectHelpData(helpDatas);
            }
        }

        /// <summary>
        /// The effects its active-discard attribute value selects, or null when it has none.
        /// </summary>
        public ActiveDiscardDescriptor GetActiveDiscardDescriptor()
        {
            CardEngineSettings settings = GlobalSettings.CardEngine;
            return settings.GetActiveDiscardDescriptor(attributes.GetCurrentValue(settings.activeDiscardAttribute));
        }

        /// <summary>
        /// Counts one battle off the card's battle-long modifiers and upgrades.
        /// </summary>
        public void OnBattleEnd()
        {
            attributes.OnBattleEnd();
            upgrades.RemoveAll(upgrade => upgrade.lifeSpan == LifeSpan.NumberOfBattles && --upgrade.battlesLeft <= 0);
        }
    }
}
