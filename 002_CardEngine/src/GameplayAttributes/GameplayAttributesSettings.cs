/*
 * Settings asset holding the attribute descriptors that code reaches by field, such as life or
 * armor. GlobalSettings.GameplayAttributes loads it from Resources at Settings/GameplayAttributes.
 */
using UnityEngine;

namespace GameplayAttributes
{
    /// <summary>
    /// The attributes the game's code reads by name.
    /// </summary>
    public class GameplayAttributesSettings : ScriptableObject
    {
        /// <summary>
        /// Each field is a descriptor reference set on the asset. One left unset stays null, and
        /// any lookup with it gets null as the descriptor.
        /// </summary>
        public IntAttribute life;
        public IntAttribute armor;
        public IntAttribute aggro;
        public IntAttribute movementRange;
        public FloatAttribute dodgeChance;
        public FloatAttribute recovery;
        public BoolAttribute notTargetable;
        public BoolAttribute blockMovement;
        public BoolAttribute blockAction;
        public BoolAttribute stealthy;
        public IntAttribute temporaryDamageMultiplier;
        public DamageTypeAttribute weaponDamageType;
        public IntAttribute heightAdvantage;
        public FloatAttribute pushFactor;
        public ArrowAttribute loadedArrow;
        public IntAttribute turnDraw;
        public BoolAttribute ephemeral;
        public IntAttribute cardUpgradeCost;
        public IntAttribute cardRemoveCost;
        public FloatAttribute campBaseRecovery;
    }
}
