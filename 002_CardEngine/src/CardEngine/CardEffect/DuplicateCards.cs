/*
 * Copies cards chosen by a selector, making the same number of copies of each and placing them at
 * the configured destination in the original card's deck. The copy count is evaluated once, before
 * selection, and reused for every selected card. With two selected cards and a count of 3, it adds
 * six cards. Each copy then gets the configured modifiers, evaluated separately for each copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CardEngine.CardEffect.CardsSelectors;
using Cysharp.Threading.Tasks;
using ExpressionEngine;
using GameplayAttributes;
using Helpers;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CardEngine.CardEffect
{
    [Serializable]
    public class DuplicateCards : CardEffectBase, IActiveDiscardEffect
    {
        [SerializeField] private bool showcaseDuplicatedCard = true;
        [SerializeField] private bool canDuplicateSelf = true;
        [SerializeField] private bool copyAttributes = true;
        [SerializeField] private IntExpression<CardEffectExpressionContext> numberOfCopiesExpression = new IntExpression<CardEffectExpressionContext>();

        [SerializeField] private CardDestination destination = CardDestination.Hand;
        [SerializeReference] private CardsSelector cardSelector;
        [SerializeField] private List<SerializedModifierWithExpression<CardTargetExpressionContext>> cardModifiers;

        [SerializeField] private string numberOfCopiesToken = "numberOfCopies";

        /// <summary>
        /// Offers every CardsSelector subclass for this effect.
        /// </summary>
        IEnumerable<Type> GetCardsSelectorClasses()
        {
            return Class.GetDerivedClass<CardsSelector>();
        }
        public override bool SupportPreview => true;

        protected override IEnumerator OnApplyEffectCoroutine(CardEffectContext effectContext)
        {
            int count = numberOfCopiesExpression.Evaluate(() => new CardEffectExpressionContext(effectContext));
            List<CardInstance> selectedCards = new List<CardInstance>();
            // When self-copying is off, the filter rejects the instance currently playing the
            // effect.
            yield return cardSelector.SelectCards(effectContext, (cardInstance) => { return canDuplicateSelf || cardInstance != effectContext.CardInstance; }, selectedCards).ToCoroutine();
            foreach (var cardToDuplicate in selectedCards)
            {
                GenerateCards(effectContext, cardToDuplicate, count);
            }
        }

        public override void OnPrepareSmartString(CardEffectContext effectContext, PreviewContext previewContext, bool effectApplied)
        {
            int count = numberOfCopiesExpression.Evaluate(() => new CardEffectExpressionContext(effectContext));
            // Writes the same count the copies would use, because the expression is evaluated the
            // same way.
            previewContext.SetSmartStringArg(numberOfCopiesToken, count);
        }

        /// <summary>
        /// Adds count cards for one original; a count of zero or below adds nothing.
        /// </summary>
        private void GenerateCards(CardEffectContext effectContext, CardInstance originalCard, int count)
        {
            
            DeckID deckID = originalCard.DeckId;
            for (int i = 0; i < count; i++)
            {
                CardInstance cardInstance;
                if (copyAttributes)
                {
                    // Copies the instance itself, attributes included; the else branch builds a
                    // fresh card from the descriptor only.
                    cardInstance = effectContext.CardsManager.AddCardCopy(deckID, originalCard, destination, CardInstanceType.BattleCard, true, showcaseDuplicatedCard, showcaseDuplicatedCard);
                }
                else
                {
                    cardInstance = effectContext.CardsManager.AddCard(deckID, originalCard.CardDescriptor, destination, CardInstanceType.BattleCard, true, showcaseDuplicatedCard, showcaseDuplicatedCard);
                }

                // Tags each modifier with the playing card's descriptor name, or null when it has
                // none.
                string source = effectContext.CardDescriptor != null ? effectContext.CardDescriptor.name + " CardDescriptor" : null;
                foreach (var serializedModifier in cardModifiers)
                {
                    // The expression context targets the card user, so expressions resolve against
                    // that character rather than the new copy.
                    var modifier = serializedModifier.Evaluate(() => new CardTargetExpressionContext(effectContext, new Target(effectContext.CardUser)));

                    cardInstance.AttributesComponent.AddModifier(modifier, true, source);
                }
            }

           
        }
    }
}
