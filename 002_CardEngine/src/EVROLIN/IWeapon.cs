/*
 * A weapon's attributes, whether its category matches a flag filter, and the transform its effects
 * start from.
 */
using GameplayAttributes;
using UnityEngine;

namespace EVROLIN
{
    public interface IWeapon
    {
        IAttributesComponent AttributesComponent { get; }

        bool MatchFilter(HeroWeapon.CategoryFlags filter);

        Transform GetWeaponTipTransform();
    }
}
