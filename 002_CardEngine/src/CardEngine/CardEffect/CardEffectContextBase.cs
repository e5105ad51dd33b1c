using System.Collections.Generic;
using Battle;
using CardEngine.CardUser;
using EVROLIN;
using ExpressionEngine;
using GameplayAttributes;

namespace CardEngine.CardEffect
{
    /// <summary>
    /// Who plays, with which weapon, which card, in which battle: what effects, targets and
    /// conditions read while a card is played.
    /// </summary>
    public abstract class CardEffectContextBase
    {
        private readonly Dictionary<string, IAdditionalVariableInfo> additionalVariables = new Dictionary<string, IAdditionalVariableInfo>();

        public ICharacter CardUser { get; protected set; }

        public IWeapon Weapon { get; protected set; }

        public HeroWeapon.CategoryFlags WeaponFilter { get; protected set; }

        public CardDescriptor CardDescriptor { get; protected set; }

        public CardInstance CardInstance { get; protected set; }

        public BattleManagerBase BattleManager { get; protected set; }

        public IAttributesComponent CardAttributes => CardInstance?.AttributesComponent;

        public CardsManagerBase CardsManager => BattleManager != null ? BattleManager.CardsManagerBase : null;

        /// <summary>
        /// The named variables the formulas of the effects may read, such as Self or Trigger.
        /// </summary>
        public Dictionary<string, IAdditionalVariableInfo> AdditionalVariables => additionalVariables;

        /// <summary>
        /// The weapon and the weapon filter come from the card's user kind, when a card is played.
        /// </summary>
        protected void Setup(ICharacter cardUser, CardLogic cardLogic, BattleManagerBase battleManager)
        {
            CardUser = cardUser;
            BattleManager = battleManager;
            if (cardLogic != null)
            {
                CardDescriptor = cardLogic.CardDescriptor;
                CardInstance = cardLogic.CardInstance;
                CardUserBase cardUserBase = CardDescriptor.CardUser;
                Weapon = cardUserBase.GetWeaponUsed(cardUser);
                WeaponFilter = cardUserBase.GetWeaponFilter();
            }
        }

        protected void CopyFrom(CardEffectContextBase other)
        {
            CardUser = other.CardUser;
            Weapon = other.Weapon;
            WeaponFilter = other.WeaponFilter;
            CardDescriptor = other.CardDescriptor;
            CardInstance = other.CardInstance;
            BattleManager = other.BattleManager;
            foreach (KeyValuePair<string, IAdditionalVariableInfo> variable in other.additionalVariables)
            {
                additionalVariables[variable.Key] = variable.Value;
            }
        }

        protected virtual void Reset()
        {
            CardUser = null;
            Weapon = null;
            WeaponFilter = HeroWeapon.CategoryFlags.None;
            CardDescriptor = null;
            CardInstance = null;
            BattleManager = null;
            additionalVariables.Clear();
        }
    }
}
