namespace EVROLIN.Save
{
    /// <summary>
    /// The save data in use, one instance for each kind of save data, kept by ES3 under the
    /// kind's name: the saved one when there is one, else a new one. A kind of save data derives
    /// from it to be reached by its own name (RunSaveData.ActiveSave).
    /// </summary>
    public class SaveDataSingleton<T> where T : class, new()
    {
        private static string SaveKey => typeof(T).Name;

        public static T ActiveSave { get; private set; } = ES3.KeyExists(SaveKey) ? ES3.Load<T>(SaveKey) : new T();

        public static void CreateSaveData()
        {
            ActiveSave = new T();
        }

        /// <summary>
        /// Makes the saved data the active one; false, with no active save, when nothing is saved.
        /// </summary>
        public static bool LoadSaveData()
        {
            ActiveSave = ES3.KeyExists(SaveKey) ? ES3.Load<T>(SaveKey) : null;
            return ActiveSave != null;
        }

        /// <summary>
        /// Writes the active save, after it has gathered what it keeps from the scene.
        /// </summary>
        public static void AutoSave()
        {
            (ActiveSave as SaveDataSingleton<T>)?.OnBeforeSave();
            ES3.Save(SaveKey, ActiveSave);
        }

        /// <summary>
        /// Forgets the active save and deletes the saved one.
        /// </summary>
        public static void ClearSaveData()
        {
            ES3.DeleteKey(SaveKey);
            ActiveSave = null;
        }

        protected virtual void OnBeforeSave()
        {
        }
    }
}
