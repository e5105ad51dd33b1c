using System.Collections.Generic;
using EVROLIN;

namespace Battle
{
    /// <summary>
    /// Decides the order in which the monsters play their turn: the living monsters able to act,
    /// in the order they entered the battle.
    /// </summary>
    public class BattleBrain
    {
        public readonly List<Monster> playOrder = new List<Monster>();

        private bool computing;

        public bool IsComputing()
        {
            return computing;
        }

        public void ComputePlayOrder(IEnumerable<ICharacter> monsters)
        {
            computing = true;
            playOrder.Clear();
            foreach (ICharacter character in monsters)
            {
                if (character is Monster monster && monster.CanPlayCards())
                {
                    playOrder.Add(monster);
                }
            }
            computing = false;
        }
    }
}
