/*
 * Passes when the hand holds at least numberOfCopies cards matching the configured descriptor, as
 * counted by the battle manager's cards manager.
 */
using System;
using CardEngine.CardEffect;
using UnityEngine;
namespace CardEngine.CardCondition
{
    [Serializable]
    public class HasCardInHand : BaseCondition, IUserCondition, IEffectCondition
    {
        /// <summary>
        /// The threshold is inclusive: with 1, one matching card is enough; 0 passes whenever a
        /// battle manager exists.
        /// </summary>
        [SerializeField] private int numberOfCopies = 1;
        [SerializeField] private CardDescriptor card;

        public bool IsFullfill(CardEffectContext effectContext)
        {
            return IsFullfillForCardUser(effectContext.CardUser, effectContext.BattleManager);
        }

        public bool IsFullfillForCardUser(EVROLIN.ICharacter cardUser, Battle.BattleManagerBase battleManager)
        {
            if (battleManager)
            {
                return battleManager.CardsManagerBase.CountCardsInHand(card) >= numberOfCopies;
            }

            return false;
        }
    }
}
