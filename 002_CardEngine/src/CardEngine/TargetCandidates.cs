using System.Collections.Generic;
using EVROLIN.Navigation;

namespace CardEngine
{
    /// <summary>
    /// The targets a card may be played on, and how many of them must be picked.
    /// </summary>
    public class TargetCandidates
    {
        public int minNumberOfTargetToPick = 1;
        public List<Target> targets = new List<Target>();

        public int Count => targets.Count;

        /// <summary>
        /// The index of the first candidate on cell, or -1.
        /// </summary>
        public int FindNavigationNode(NavigationNode cell)
        {
            return targets.FindIndex(target => target.cell == cell);
        }
    }
}
