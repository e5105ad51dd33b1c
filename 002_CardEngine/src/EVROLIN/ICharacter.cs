using System.Collections.Generic;
using AnimationFsm;
using EVROLIN.Navigation;
using GameplayAttributes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;

namespace EVROLIN
{
    /// <summary>
    /// A hero or a monster standing on the grid, or a preview copy of one.
    /// </summary>
    public interface ICharacter
    {
        GameObject gameObject { get; }

        Transform transform { get; }

        string name { get; }

        T GetComponent<T>();

        bool TryGetComponent<T>(out T component);

        /// <summary>
        /// The character this one stands for: itself, or the battle character a preview copies.
        /// </summary>
        ICharacter OriginalCharacter { get; }

        BaseLifeComponent LifeComponent { get; }

        IAttributesComponent AttributesComponent { get; }

        NavigationAnchorComponentBase NavigationAnchor { get; }

        bool MatchFilter(CharacterFilter filter);

        IWeapon GetAttackWeapon(HeroWeapon.CategoryFlags filter);

        IWeapon GetDefendWeapon(HeroWeapon.CategoryFlags filter);

        bool HasAnyWeaponOf(HeroWeapon.CategoryFlags filter);

        int GetWeaponDamage(HeroWeapon.CategoryFlags filter);

        int GetWeaponMagicDamage(HeroWeapon.CategoryFlags filter);

        NavigationContext NavigationContext { get; }

        LocomotionStyle LocomotionStyle { get; }

        AnimationStateMachineControllerBase FsmController { get; }

        int MoveTo(NavigationNode destination, Quaternion? finalRotation, UnityAction<GameObject> onPathComplete, bool forceRun, List<NavigationNode> path = null);

        int MoveToCharacter(ICharacter character, Quaternion? finalRotation, bool forceRun);

        void OnPositionChangedByCard();
        LocalizedString GetCharacterName();
    }
}
