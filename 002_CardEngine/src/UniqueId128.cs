/*
 * A 128-bit id stored as two ulongs and filled from a new Guid's 16 bytes. Comparison, equality
 * and hashing all use both halves.
 */
using System;
using UnityEngine;

/// <summary>
/// A 128-bit id; the default value is the empty id.
/// </summary>
[Serializable]
public struct UniqueId128 : IComparable<UniqueId128>
{
    [SerializeField] private ulong high;
    [SerializeField] private ulong low;

    public bool IsEmpty => high == 0 && low == 0;

    public static UniqueId128 Generate()
    {
        byte[] bytes = Guid.NewGuid().ToByteArray();
        // Bytes 0 to 7 become high and bytes 8 to 15 become low, read in the machine's byte order.
        return new UniqueId128 { high = BitConverter.ToUInt64(bytes, 0), low = BitConverter.ToUInt64(bytes, 8) };
    }

    /// <summary>
    /// Orders by high first and then by low, as if comparing one unsigned 128-bit number.
    /// </summary>
    public int CompareTo(UniqueId128 other) => high != other.high ? high.CompareTo(other.high) : low.CompareTo(other.low);

    public static bool operator ==(UniqueId128 lhs, UniqueId128 rhs) => lhs.high == rhs.high && lhs.low == rhs.low;
    public static bool operator !=(UniqueId128 lhs, UniqueId128 rhs) => !(lhs == rhs);
    public override bool Equals(object obj) => obj is UniqueId128 other && this == other;
    public override int GetHashCode() => HashCode.Combine(high, low);
    /// <summary>
    /// Gives 32 zero-padded lowercase hex digits, high half first.
    /// </summary>
    public override string ToString() => high.ToString("x16") + low.ToString("x16");
}
