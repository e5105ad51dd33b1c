namespace EVROLIN
{
    //--------------------------------------------------------------------------------------------------
    public static class CharacterExtension
    {
        /// <summary>
        /// Checks if a character is not dead and has no attribute blocking card usage
        /// </summary>
        public static bool CanPlayCards(this ICharacter character)
        {
            return !character.LifeComponent.IsDead() && !character.AttributesComponent.GetCurrentValue(GlobalSettings.GameplayAttributes.blockAction);
        }

        /// <summary>
        /// Checks if a character is not dead and has no attribute blocking movement
        /// </summary>
        public static bool CanMove(this ICharacter character)
        {
            return !character.LifeComponent.IsDead() && !character.AttributesComponent.GetCurrentValue(GlobalSettings.GameplayAttributes.blockMovement);
        }

        /// <summary>
        /// Checks if a character is targetable (i.e. not flagged as untargetable and not stealthy inside a hideout)
        /// </summary>
        public static bool IsTargetable(this ICharacter character)
        {
            // Not targetable always wins, whatever the cell.
            if (character.AttributesComponent.GetCurrentValue(GlobalSettings.GameplayAttributes.notTargetable))
            {
                return false;
            }

            // Stealth hides a character only while it stands on a hideout cell; elsewhere it
            // remains targetable.
            if (character.AttributesComponent.GetCurrentValue(GlobalSettings.GameplayAttributes.stealthy))
            {
                if (character.NavigationAnchor.CurrentCell.HasFlag(Navigation.CellFlags.Hideout))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
