/*
 * Counts the draw pile and the discard pile, each one optional, and passes when the total reaches
 * numberOfCopies. When checkOnlyCardUserDeck is set, the count is limited to the card user's hero
 * deck, and a non-hero user logs an error and fails.
 */
using System;
using CardEngine.CardEffect;
using EVROLIN;
using UnityEngine;
namespace CardEngine.CardCondition
{
    [Serializable]
    public class HasEnoughCardsInDeck : BaseCondition, IUserCondition, IEffectCondition
    {
        [SerializeField] private int numberOfCopies = 1;
        [SerializeField] private bool checkOnlyCardUserDeck = false;
        [SerializeField] private bool countCardInDeck = true;
        [SerializeField] private bool countCardInDiscard = true;

        public bool IsFullfill(CardEffectContext effectContext)
        {
            return IsFullfillForCardUser(effectContext.CardUser, effectContext.BattleManager);
        }

        public bool IsFullfillForCardUser(EVROLIN.ICharacter cardUser, Battle.BattleManagerBase battleManager)
        {
            // Unless restricted to the hero's deck, the default DeckID goes to both counters; what
            // it selects is decided by the cards manager.
            DeckID deckId = default;
            if (checkOnlyCardUserDeck)
            {
                if (cardUser != null && cardUser.OriginalCharacter is Hero hero)
                {
                    deckId = hero.DeckID;
                }
                else
                {
                    Debug.LogError("HasEnoughCardsInDeck works only if card user is a Hero when checkOnlyCardUserDeck is true. Are you using checkOnlyCardUserDeck on a CommandCard?");
                    return false;
                }
            }

            // Example: 3 cards in the deck plus 2 in the discard, with numberOfCopies 5, passes.
            // With both count flags off, count stays 0.
            int count = 0;
            if (countCardInDeck)
            {
                count += battleManager.CardsManagerBase.CountCardsInDeck(null, deckId);
            }

            if (countCardInDiscard)
            {
                count += battleManager.CardsManagerBase.CountCardsInDiscard(null, deckId);
            }

            return count >= numberOfCopies;
        }
    }
}
