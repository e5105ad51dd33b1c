using EVROLIN.Navigation;
using GameplayAttributes;
using UnityEngine;
using UnityEngine.Localization;

namespace EVROLIN
{
    /// <summary>
    /// The components a character is made of, found on its own GameObject.
    /// </summary>
    public abstract class Character : MonoBehaviour, ICharacter
    {
        [SerializeField] private LocalizedString characterName;

        public virtual ICharacter OriginalCharacter => this;

        public BaseLifeComponent LifeComponent => GetComponent<BaseLifeComponent>();

        public IAttributesComponent AttributesComponent => GetComponent<AttributesComponent>();

        public NavigationAnchorComponentBase NavigationAnchor => GetComponent<NavigationAnchorComponentBase>();

        public abstract bool MatchFilter(CharacterFilter filter);

        public virtual IWeapon GetAttackWeapon(HeroWeapon.CategoryFlags filter) => null;

        public virtual IWeapon GetDefendWeapon(HeroWeapon.CategoryFlags filter) => null;

        public bool HasAnyWeaponOf(HeroWeapon.CategoryFlags filter) => GetAttackWeapon(filter) != null || GetDefendWeapon(filter) != null;

        public int GetWeaponDamage(HeroWeapon.CategoryFlags filter) => (GetAttackWeapon(filter) as HeroWeapon)?.WeaponDamage ?? 0;

        public int GetWeaponMagicDamage(HeroWeapon.CategoryFlags filter) => (GetAttackWeapon(filter) as HeroWeapon)?.MagicDamage ?? 0;

        public virtual LocalizedString GetCharacterName() => characterName;
    }
}
