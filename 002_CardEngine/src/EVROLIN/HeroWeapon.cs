using System;
using System.Collections.Generic;
using CardEngine.CardEffect;
using GameplayAttributes;
using UnityEngine;

namespace EVROLIN
{
    /// <summary>
    /// A weapon held by a hero: its category, its damage and its attributes.
    /// </summary>
    public class HeroWeapon : MonoBehaviour, IWeapon
    {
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
    }
}
