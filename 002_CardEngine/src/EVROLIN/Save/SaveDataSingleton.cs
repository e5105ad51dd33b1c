namespace EVROLIN.Save
{
    /// <summary>
    /// The save data in use, one instance for each kind of save data.
    /// </summary>
    public static class SaveDataSingleton<T> where T : class, new()
    {
        public static T ActiveSave { get; private set; } = new T();
    }
}
