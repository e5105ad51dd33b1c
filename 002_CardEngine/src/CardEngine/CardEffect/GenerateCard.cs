/*
 * Creates new battle cards and places them at a destination, taking the descriptor from a fixed
 * card, from the playing card, or from a random pick in a loot table. OnApplyEffectImmediate
 * decides how many cards to make and calls GenerateSingleCard for each one. That method picks the
 * deck and the descriptor and creates the instance. It then applies flags, user limits, upgrade,
 * allowed targets and modifiers, in that order. OnPrepareSmartString sets the card name and the
 * count shown in preview text.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using ExpressionEngine;
using GameplayAttributes;
using EVROLIN;
using EVROLIN.GameUI;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.Localization;

namespace CardEngine.CardEffect
{
    [Serializable]
    public class GenerateCard : CardEffectBase, IActiveDiscardEffect
    {
        /// <summary>
        /// Where the descriptor comes from; the two loot-table values differ only in whether rarity
        /// is filtered.
        /// </summary>
        private enum CardToGenerate
        {
            SpecificCard,
            Self,
            FromLootTable,
            FromLootTableWithRarityFilter,
        }

        /// <summary>
        /// How many cards one application makes: a fixed field, one per battle hero, one per hero
        /// other than the card user, or an expression.
        /// </summary>
        private enum QuantityType
        {
            FixNumber,
            OnePerHeroes,
            OnePerOtherHeroes,
            Expression,
        }
        /// <summary>
        /// Used only for loot-table picks: no filter, cards usable with the card user's weapons, or
        /// cards usable with any battle hero's weapons.
        /// </summary>
        private enum WeaponFilterUsage
        {
            NoFilter,
            CardUserFilter,
            AnyHeroFilter
        }
        [SerializeField] private bool showcaseGeneratedCard = true;
        [SerializeField] private CardToGenerate cardToGenerate = CardToGenerate.SpecificCard;
        /// <summary>
        /// Honoured only with CardToGenerate.Self; other sources build from a descriptor.
        /// </summary>
        [SerializeField] private bool copyAttributes = false;
        /// <summary>
        /// Used only by QuantityType.FixNumber; Expression uses the expression below.
        /// </summary>
        [SerializeField] private int numberOfCopies = 1;
        [SerializeField] private IntExpression<CardEffectExpressionContext> numberOfCopiesExpression = new IntExpression<CardEffectExpressionContext>(1);
        [SerializeField] private CardDestination destination = CardDestination.Hand;
        [SerializeField] private CardDescriptor card;
        [SerializeField] private DeckDescriptor lootTable;
        [SerializeField] private WeaponFilterUsage weaponFilterUsage = WeaponFilterUsage.NoFilter;
        [SerializeField] private CardRarity rarityFilter;
        [SerializeField] private QuantityType quantityType = QuantityType.FixNumber;
        /// <summary>
        /// When false, the cards go to a default DeckID. When true, they go to the playing card's
        /// deck for Self and to the user's hero deck otherwise.
        /// </summary>
        [SerializeField] private bool addToCardUserDeck = true;
        /// <summary>
        /// Levels above zero upgrade each new card permanently; zero or less leaves it as created.
        /// </summary>
        [SerializeField] private IntExpression<CardEffectExpressionContext> upgradeLevelExpression = new IntExpression<CardEffectExpressionContext>(0);
        
        [SerializeField] private List<SerializedModifierWithExpression<CardEffectExpressionContext>> cardModifiers;
        
        [SerializeField] private bool addExhaust;
        [SerializeField] private bool addEphemeral;

        /// <summary>
        /// Copies the characters of the effect's targets onto the new card as allowed targets.
        /// </summary>
        [SerializeField] private bool addCardTargetsAsMandatoryTargets;
        [SerializeField] private bool addCardUserToMandatoryUsers;
        [SerializeField] private bool addCardUserToForbiddenUsers;

        [SerializeField] private string cardNameToken = "cardName";
        [SerializeField] private string numberOfCopiesToken = "numberOfCopies";

        private bool IsUsingLootTable ()
        {
            return cardToGenerate == CardToGenerate.FromLootTable || cardToGenerate == CardToGenerate.FromLootTableWithRarityFilter;
        }
        public override bool SupportPreview => true;

        protected override void OnApplyEffectImmediate(CardEffectContext effectContext, PreviewContext previewContext)
        {
            // When the cards manager tests false, nothing is created.
            if (effectContext.CardsManager)
            {
                if (quantityType == QuantityType.FixNumber || quantityType == QuantityType.Expression)
                {
                    int count = numberOfCopies;
                    if(quantityType == QuantityType.Expression)
                    {
                        count = numberOfCopiesExpression.Evaluate(() => new CardEffectExpressionContext(effectContext));
                    }
                    // A count of zero or below creates nothing.
                    for (int i = 0; i < count; ++i)
                    {
                        GenerateSingleCard(effectContext);
                    }
                }
                else if (quantityType == QuantityType.OnePerHeroes || quantityType == QuantityType.OnePerOtherHeroes)
                {
                    // Each card made here gets that hero as a mandatory user; with three heroes,
                    // OnePerOtherHeroes skips the card user and makes two.
                    foreach (var hero in effectContext.BattleManager.BattleHeroes)
                    {
                        if(quantityType == QuantityType.OnePerHeroes || hero != effectContext.CardUser)
                        {
                            GenerateSingleCard(effectContext, hero);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Help entries appear only for flags that are set and have a help entry configured.
        /// </summary>
        protected override void OnCollectHelpData(HelpDataCollection helpDatas)
        {
            if (addExhaust && GlobalSettings.HelpSettings.exhaust != null)
            {
                helpDatas.Add(GlobalSettings.HelpSettings.exhaust);
            }

            if (addEphemeral && GlobalSettings.HelpSettings.ephemeral != null)
            {
                helpDatas.Add(GlobalSettings.HelpSettings.ephemeral);
            }
        }

        public override void OnPrepareSmartString(CardEffectContext effectContext, PreviewContext previewContext, bool effectApplied)
        {

            if (cardToGenerate == CardToGenerate.Self)
            {
                previewContext.SetSmartStringArg(cardNameToken, effectContext.CardDescriptor.CardName );
            }
            else if (cardToGenerate == CardToGenerate.SpecificCard)
            {
                previewContext.SetSmartStringArg(cardNameToken, card.CardName);
            }
            // Only the count token is set here; loot-table sources set no card name above.
            switch (quantityType)
            {
                default:
                    break;
                case QuantityType.OnePerHeroes:
                    if (effectContext.BattleManager != null)
                    {
                        previewContext.SetSmartStringArg(numberOfCopiesToken, effectContext.BattleManager.BattleHeroesCount);
                    }
                    break;
                case QuantityType.OnePerOtherHeroes:
                    if (effectContext.BattleManager != null)
                    {
                        // Shows one less than the hero count, so three heroes show 2.
                        previewContext.SetSmartStringArg(numberOfCopiesToken, effectContext.BattleManager.BattleHeroesCount - 1);
                    }
                    break;
                case QuantityType.FixNumber:
                    previewContext.SetSmartStringArg(numberOfCopiesToken, numberOfCopies);
                    break;
                case QuantityType.Expression:
                    int count = numberOfCopiesExpression.Evaluate(() => new CardEffectExpressionContext(effectContext));
                    previewContext.SetSmartStringArg(numberOfCopiesToken, count);
                    break;
            }

        }

        private void GenerateSingleCard(CardEffectContext effectContext, ICharacter mandatoryUser = null)
        {
            
            // Starts as the default DeckID, which is kept when the card is not added to the user's
            // deck or no hero is found.
            DeckID deckID = new DeckID();
            if (addToCardUserDeck == false)
            {
                deckID = new DeckID();
            }
            else
            {

                if (cardToGenerate == CardToGenerate.Self)
                {
                    // A copy of the playing card goes to that card's own deck rather than the
                    // user's.
                    deckID = effectContext.CardInstance.DeckId;
                }
                else
                {
                    // Only a Hero original character supplies a deck; other users log a warning
                    // and keep the default.
                    Hero hero = addToCardUserDeck && effectContext.CardUser != null ? effectContext.CardUser.OriginalCharacter as Hero : null;
                    if(hero != null)
                    {
                        deckID = hero.DeckID;
                    }
                    else
                    {
                        Debug.LogWarning("You are generating a card without a deckID, this need to be think through");
                    }
                }
            }

            CardDescriptor cardDescriptor;
            if(cardToGenerate == CardToGenerate.Self)
            {
                cardDescriptor = effectContext.CardInstance.CardDescriptor;
            }
            else if(cardToGenerate == CardToGenerate.SpecificCard)
            {
                cardDescriptor= card;
            }
            else
            {
                // Picks a random descriptor among loot-table cards that pass the filter below.
                cardDescriptor = lootTable.GetRandomCard(new DeckDescriptor.CardFilter((card) =>
                {
                    // Rarity must match exactly in the rarity-filtered mode.
                    if (cardToGenerate == CardToGenerate.FromLootTableWithRarityFilter && card.Rarity != rarityFilter)
                        return false;
                    if (weaponFilterUsage == WeaponFilterUsage.CardUserFilter)
                    {
                        // A card with no card user requirement gets zero flags, which the test
                        // below treats as usable by anyone.
                        HeroWeapon.CategoryFlags cardRequireWeaponType = card.CardUser != null ? card.CardUser.GetWeaponFilter() : 0;

                        // Rejects the card when it names weapon categories and HasAnyWeaponOf is
                        // false for the card user.
                        if (cardRequireWeaponType != 0 && !effectContext.CardUser.HasAnyWeaponOf(cardRequireWeaponType))
                        {
                            return false;
                        }
                    }
                    else if(weaponFilterUsage == WeaponFilterUsage.AnyHeroFilter)
                    {
                        HeroWeapon.CategoryFlags cardRequireWeaponType = card.CardUser != null ? card.CardUser.GetWeaponFilter() : 0;
                        if (cardRequireWeaponType != 0)
                        {
                            // The card is kept as soon as any battle hero passes HasAnyWeaponOf;
                            // the loop stops at the first such hero.
                            bool heroHasWeaponToUseCard = false;
                            foreach (ICharacter hero in effectContext.BattleManager.BattleHeroes)
                            {
                                if (hero.HasAnyWeaponOf(cardRequireWeaponType))
                                {
                                    heroHasWeaponToUseCard = true;
                                    break;
                                }
                            }
                            if (heroHasWeaponToUseCard == false)
                            {
                                return false;
                            }
                        }
                    }
                    return true;
                }), true);
            }
            
            CardInstance cardInstance;
            
            // Only a Self copy with copyAttributes clones the playing instance; every other case
            // builds from the chosen descriptor.
            if(cardToGenerate == CardToGenerate.Self && copyAttributes)
            {
                cardInstance = effectContext.CardsManager.AddCardCopy(deckID, effectContext.CardInstance, destination, CardInstanceType.BattleCard, true, showcaseGeneratedCard, showcaseGeneratedCard);
            }
            else
            {
                cardInstance = effectContext.CardsManager.AddCard(deckID, cardDescriptor, destination, CardInstanceType.BattleCard, true, showcaseGeneratedCard, showcaseGeneratedCard);

            }
            
            if (addExhaust)
            {
                cardInstance.SetExhaust(true);
            }
            if (addEphemeral)
            {
                cardInstance.SetEphemeral(true);
            }

            // Forbidden and mandatory users are added in this order; with the per-hero quantities,
            // the hero passed in is added as a further mandatory user.
            if (addCardUserToForbiddenUsers)
            {
                cardInstance.AddForbiddenUser(effectContext.CardUser);
            }
            if (addCardUserToMandatoryUsers)
            {
                cardInstance.AddMandatoryUser(effectContext.CardUser);
            }
            if (mandatoryUser != null)
            {
                cardInstance.AddMandatoryUser(mandatoryUser);
            }

            // Evaluated for each generated card; a result of 2 passes 2 as the level to
            // UpgradeCard with a permanent lifespan.
            int upgradeLevel = upgradeLevelExpression.Evaluate(()=> new CardEffectExpressionContext(effectContext));
            if(upgradeLevel > 0)
            {
                cardInstance.UpgradeCard(upgradeLevel, LifeSpan.Permanent, 1);
            }

            if (addCardTargetsAsMandatoryTargets && effectContext.targets != null)
            {
                // Target entries without a character are skipped.
                foreach(Target target in effectContext.targets.targets)
                {
                    if(target.character != null)
                    {
                        cardInstance.AddAllowedTarget(target.character);
                    }
                }
            }

            // Modifiers are tagged with the playing card's descriptor name, or null when it has
            // none.
            string source = effectContext.CardDescriptor != null ? effectContext.CardDescriptor.name + " CardDescriptor" : null;

            
            foreach (var serializedModifier in cardModifiers)
            {
                // Each modifier is evaluated per card against the effect context, not a target
                // context as in DuplicateCards.
                var modifier = serializedModifier.Evaluate(() => new  CardEffectExpressionContext(effectContext));

                cardInstance.AttributesComponent.AddModifier(modifier, true, source);
            }
            
        }
    }
}
