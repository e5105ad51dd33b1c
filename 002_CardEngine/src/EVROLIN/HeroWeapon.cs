using System;
using System.Collections.Generic;
using CardEngine.CardEffect;
using EVROLIN.Save;
using GameplayAttributes;
using UnityEngine;
using UnityEngine.Localization;
using EVROLIN.GameUI;

namespace EVROLIN
{
    /// <summary>
    /// A weapon held by a hero: its category, its damage and its attributes.
    /// </summary>
    public class HeroWeapon : MonoBehaviour, IWeapon, ISaveInterface<HeroWeapon.SaveData>
    {
        /// <summary>
        /// A weapon in a save: its prefab and its attributes.
        /// </summary>
        [Serializable]
        public class SaveData
        {
            public string prefabId;
            public AttributesSaveData attributesSaveData = new AttributesSaveData();
        }

        [Flags]
        public enum CategoryFlags
        {
            None = 0,
            Sword = 1 << 0,
            Bow = 1 << 1,
            MagicWand = 1 << 2,
            Shield = 1 << 3,
            Hammer = 1 << 4,
            Axe = 1 << 5,
        }

        [SerializeField] private CategoryFlags category;
        [SerializeField] private int weaponDamage;
        [SerializeField] private int magicDamage;
        [SerializeField] private List<WeaponTriggeredEffectsSO> triggeredEffects = new List<WeaponTriggeredEffectsSO>();
        [SerializeField] private Transform weaponTip;

        public int WeaponDamage => weaponDamage;

        public int MagicDamage => magicDamage;

        public IReadOnlyList<WeaponTriggeredEffectsSO> TriggeredEffects => triggeredEffects;

        public IAttributesComponent AttributesComponent => GetComponent<AttributesComponent>();

        public bool MatchFilter(CategoryFlags filter)
        {
            return (category & filter) != 0;
        }

        /// <summary>
        /// Where the weapon's effects start: its tip, or the weapon itself when it has none.
        /// </summary>
        public Transform GetWeaponTipTransform() => weaponTip != null ? weaponTip : transform;

        public void WriteToSaveData(SaveData saveData)
        {
            saveData.prefabId = this.GetPrefabId();
            GetComponent<AttributesComponent>().WriteToSaveData(saveData.attributesSaveData, false);
        }

        public void InitializeFromSaveData(SaveData saveData)
        {
            GetComponent<AttributesComponent>().InitializeFromSaveData(saveData.attributesSaveData);
        }

        public enum Hand
        {
            Left,
            Right,
            Any
        }

        public LocalizedString weaponName;
        public LocalizedString weaponDescription;

        /// <summary>
        /// The numbers the weapon's description reads: {weaponDamage} and {magicDamage}.
        /// </summary>
        public void PrepareSmartStringArgs(LocalizedString localizedString, Dictionary<string, string> args)
        {
            args["weaponDamage"] = weaponDamage.ToString();
            args["magicDamage"] = magicDamage.ToString();
        }

        public void CollectHelpData(HelpDataCollection helpDatas)
        {
            HelpSettings helpSettings = GlobalSettings.HelpSettings;
            if (weaponDamage > 0 && helpSettings.weaponDamage != null)
            {
                helpDatas.Add(helpSettings.weaponDamage);
            }
            if (magicDamage > 0 && helpSettings.weaponMagicDamage != null)
            {
                helpDatas.Add(helpSettings.weaponMagicDamage);
            }
        }

        /// <summary>
        /// A hero takes the weapon in a free hand: the one asked, or either for Any.
        /// </summary>
        public bool CanEquipToHero(Hero hero, Hand hand)
        {
            bool leftFree = hero.LeftHandWeapon == null;
            bool rightFree = hero.RightHandWeapon == null;
            return hand == Hand.Left ? leftFree : hand == Hand.Right ? rightFree : leftFree || rightFree;
        }
    }
}
