using System.Collections.Generic;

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
    }
}
