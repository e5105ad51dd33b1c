/*
 * Evaluates a serialized condition against the battle manager's attributes rather than the card
 * user's. It is reached either from the effect context or from a direct user check.
 */
using System;
using CardEngine.CardEffect;
using GameplayAttributes;
using UnityEngine;
namespace CardEngine.CardCondition
{
    [Serializable]
    public class CompareBattleAttributes : BaseCondition, IUserCondition, IEffectCondition
    {
        [SerializeField] private SerializedCondition condition;

        public bool IsFullfill(CardEffectContext effectContext)
        {
            return IsFullfillForCardUser(effectContext.CardUser, effectContext.BattleManager);
        }

        public bool IsFullfillForCardUser(EVROLIN.ICharacter cardUser, Battle.BattleManagerBase battleManager)
        {
            // Without a battle manager there is nothing to compare, so the condition fails;
            // cardUser is unused.
            return battleManager != null && condition.IsTrue(battleManager.AttributesComponent);
        }
    }
}
