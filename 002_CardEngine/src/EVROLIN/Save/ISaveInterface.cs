namespace EVROLIN.Save
{
    /// <summary>
    /// An object that keeps its state in a part of a save.
    /// </summary>
    public interface ISaveInterface<T>
    {
        void WriteToSaveData(T saveData);

        void InitializeFromSaveData(T saveData);
    }
}
