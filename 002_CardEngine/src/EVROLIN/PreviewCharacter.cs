using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace EVROLIN
{
    /// <summary>
    /// A copy of a battle character that card previews act on instead of the character itself.
    /// </summary>
    public class PreviewCharacter : Character
    {
        public ICharacter Original { get; set; }

        public override ICharacter OriginalCharacter => Original;

        /// <summary>
        /// Puts the copy on the cell at once.
        /// </summary>
        public void TeleportToPosition(Navigation.NavigationNode cell)
        {
            NavigationAnchor.SetCurrentCell(cell);
            transform.position = cell.GetPosition();
        }

        public override Navigation.NavigationContext NavigationContext => Original.NavigationContext;

        /// <summary>
        /// A preview copy does not walk: it is put on the destination at once.
        /// </summary>
        public override int MoveTo(Navigation.NavigationNode destination, Quaternion? finalRotation, UnityAction<GameObject> onPathComplete, bool forceRun, List<Navigation.NavigationNode> path = null)
        {
            path ??= NavigationAnchor.NavigationGridComponent.FindPath(NavigationAnchor.CurrentCell, destination, NavigationContext.WalkableFlags);
            if (path == null)
            {
                return 0;
            }
            TeleportToPosition(destination);
            return path.Count;
        }

        public override bool MatchFilter(CharacterFilter filter) => Original.MatchFilter(filter);

        public override IWeapon GetAttackWeapon(HeroWeapon.CategoryFlags filter) => Original.GetAttackWeapon(filter);

        public override IWeapon GetDefendWeapon(HeroWeapon.CategoryFlags filter) => Original.GetDefendWeapon(filter);
    }
}
