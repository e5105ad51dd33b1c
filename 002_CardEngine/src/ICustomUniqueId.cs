/// <summary>
/// An id type wrapping a <see cref="UniqueId128"/>, such as a deck, a card instance or a run.
/// </summary>
public interface ICustomUniqueId
{
    UniqueId128 Id { get; set; }

    static T Generate<T>() where T : struct, ICustomUniqueId
    {
        T uniqueId = default;
        uniqueId.Id = UniqueId128.Generate();
        return uniqueId;
    }
}
