using System;

namespace EVROLIN
{
    /// <summary>
    /// Which sides an effect touches; Cell stands for an empty cell.
    /// </summary>
    [Flags]
    public enum CharacterFilter
    {
        None = 0,
        Hero = 1 << 0,
        Monster = 1 << 1,
        Cell = 1 << 2,
        All = Hero | Monster,
    }
}
