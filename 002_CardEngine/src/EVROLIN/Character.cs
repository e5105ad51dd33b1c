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
    /// The components a character is made of, found on its own GameObject.
    /// </summary>
    public abstract class Character : MonoBehaviour, ICharacter, IAttributesProvider
    {
        [SerializeField] protected NavigationContext navigationContext;
        [SerializeField] private LocomotionStyle locomotionStyle;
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

        public virtual NavigationContext NavigationContext => navigationContext;

        public LocomotionStyle LocomotionStyle => locomotionStyle;

        public AnimationStateMachineControllerBase FsmController => GetComponentInChildren<AnimationStateMachineControllerBase>();

        public bool IsFollowingPath() => TryGetComponent<LocomotionComponent>(out var locomotion) && locomotion.IsMoving();

        /// <summary>
        /// Walks to destination along path, or the path found with the character's walkable flags;
        /// returns the number of cells of the path, the starting cell included (0: no path). The
        /// character turns to finalRotation, if given, when it arrives.
        /// </summary>
        public virtual int MoveTo(NavigationNode destination, Quaternion? finalRotation, UnityAction<GameObject> onPathComplete, bool forceRun, List<NavigationNode> path = null)
        {
            var locomotion = GetComponent<LocomotionComponent>();
            int pathLength = locomotion.MoveTo(destination, NavigationContext.WalkableFlags, path);
            if (pathLength > 0)
            {
                UnityAction<GameObject> onComplete = null;
                onComplete = gao =>
                {
                    locomotion.onFollowPathComplete.RemoveListener(onComplete);
                    if (finalRotation.HasValue)
                    {
                        transform.rotation = finalRotation.Value;
                    }
                    onPathComplete?.Invoke(gao);
                };
                locomotion.onFollowPathComplete.AddListener(onComplete);
            }
            return pathLength;
        }

        /// <summary>
        /// Walks toward the character, to the last free cell of the way to it.
        /// </summary>
        public int MoveToCharacter(ICharacter character, Quaternion? finalRotation, bool forceRun)
        {
            var path = NavigationAnchor.NavigationGridComponent.FindPath(NavigationAnchor.CurrentCell, character.NavigationAnchor.CurrentCell,
                NavigationContext.WalkableFlags | CellFlags.Hero | CellFlags.Monster);
            if (path == null)
            {
                return 0;
            }
            path.RemoveAt(path.Count - 1);
            while (path.Count > 1 && path[path.Count - 1].IsBlockedByAnAnchor())
            {
                path.RemoveAt(path.Count - 1);
            }
            return MoveTo(path[path.Count - 1], finalRotation, null, forceRun, path);
        }

        public void OnPositionChangedByCard()
        {
            // A preview copy moves without telling it.
            if (OriginalCharacter == (ICharacter)this)
            {
                Debug.Log($"{name} stands on {NavigationAnchor.CurrentCell}");
            }
        }

        public virtual LocalizedString GetCharacterName() => characterName;

        [SerializeField] private LocalizedString characterDescription;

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
