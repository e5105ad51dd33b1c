using System.Collections.Generic;

namespace CardEngine
{
    /// <summary>
    /// The targets a card is played on, in the order they were picked.
    /// </summary>
    public class TargetList
    {
        public List<Target> targets = new List<Target>();

        public TargetList()
        {
        }

        public TargetList(Target target)
        {
            targets.Add(target);
        }
    }
}
