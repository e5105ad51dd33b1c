/*
 * Damage kinds as bit flags, so that one hit can carry several at once.
 */
using System;

namespace EVROLIN
{
    [Flags]
    public enum DamageType
    {
        None = 0,
        Weapon = 1 << 0,
        Magic = 1 << 1,
        Fire = 1 << 2,
        Electric = 1 << 3,
    }
}
