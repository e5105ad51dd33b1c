using System;

namespace EVROLIN.Save
{
    /// <summary>
    /// The player's settings, kept from one run to the next.
    /// </summary>
    [Serializable]
    public class GameSettings
    {
        [Serializable]
        public class Cheats
        {
            public bool cardEffectDebugger;
        }

        public Cheats cheats = new Cheats();
    }
}
