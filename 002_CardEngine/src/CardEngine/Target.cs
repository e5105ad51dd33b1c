using EVROLIN;
using EVROLIN.Navigation;

namespace CardEngine
{
    /// <summary>
    /// What a card is played on: a character, standing on its cell, or an empty cell.
    /// </summary>
    public class Target
    {
        /// <summary>
        /// No character and no cell, for formulas evaluated before a target is known.
        /// </summary>
        public static readonly Target nullTarget = new Target(NavigationNode.invalid);

        public ICharacter character;
        public NavigationNode cell;

        public Target(ICharacter character)
        {
            this.character = character;
            cell = character.NavigationAnchor.CurrentCell;
        }

        public Target(NavigationNode cell)
        {
            this.cell = cell;
        }
    }
}
