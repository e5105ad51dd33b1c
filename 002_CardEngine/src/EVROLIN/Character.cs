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

        [SerializeField] private LocalizedString characterName;
        [SerializeField] private LocalizedString characterDescription;

        public LocalizedString GetCharacterName() => characterName;

        public LocalizedString GetCharacterDescription() => characterDescription;

        /// <summary>
        /// The portrait of the character; no camera renders here, so it is a blank texture.
        /// </summary>
        public RenderTexture StartHeadShotCamera() => new RenderTexture();

        public void StopHeadShotCamera(RenderTexture headShotTexture)
        {
        }

        /// <summary>
        /// No player input picks characters here: none is ever selected or targeted.
        /// </summary>
        public bool IsSelected() => false;

        public bool IsTargeted() => false;

        public int MovementRangeLeft => AttributesComponent.GetCurrentValue(GlobalSettings.GameplayAttributes.movementRange);
    }
}
