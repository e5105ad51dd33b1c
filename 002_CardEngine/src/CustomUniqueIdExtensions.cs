/// <summary>
/// Extension helpers for any ICustomUniqueId that pass emptiness, equality and ordering checks on
/// to its Id member. Both operands must share the same type T, and the generic constraint lets
/// struct ids be used without boxing.
/// </summary>
public static class CustomUniqueIdExtensions
{
    public static bool IsEmpty<T>(this T uniqueId) where T : ICustomUniqueId
    {
        return uniqueId.Id.IsEmpty;
    }

    public static bool IsSet<T>(this T uniqueId) where T : ICustomUniqueId
    {
        return !uniqueId.Id.IsEmpty;
    }

    public static bool Equals<T>(this T left, T right) where T : ICustomUniqueId
    {
        return left.Id == right.Id;
    }

    public static int CompareTo<T>(this T left, T right) where T : ICustomUniqueId
    {
        return left.Id.CompareTo(right.Id);
    }

    public static bool NotEquals<T>(this T left, T right) where T : ICustomUniqueId
    {
        return left.Id != right.Id;
    }
}
