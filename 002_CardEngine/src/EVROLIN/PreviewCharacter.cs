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

        public override bool MatchFilter(CharacterFilter filter) => Original.MatchFilter(filter);

        public override IWeapon GetAttackWeapon(HeroWeapon.CategoryFlags filter) => Original.GetAttackWeapon(filter);

        public override IWeapon GetDefendWeapon(HeroWeapon.CategoryFlags filter) => Original.GetDefendWeapon(filter);
    }
}
