using System.Collections.Generic;

namespace Helpers
{
    public static class Random
    {
        /// <summary>
        /// True with the given chance, from 0 (never) to 1 (always).
        /// </summary>
        public static bool Chances(System.Random random, float chance)
        {
            return random.NextDouble() < chance;
        }
    
        public static T GetRandomItem<T>(System.Random random, IReadOnlyList<T> items)
        {
            return items[random.Next(items.Count)];
        }
    }
}
