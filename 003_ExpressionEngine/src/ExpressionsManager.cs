using UnityEngine;

namespace ExpressionEngine
{
    /// <summary>
    /// A singleton class that manages the expressions settings. You shouldn't need to interract with this class for most of the use cases.
    /// </summary>
    public class ExpressionsManager
    {
        private const string SettingsAssetFolder = "Assets/Resources/";
        private const string SettingsAssetName = "ExpressionsManagerSettings";
        private static ExpressionsManager instance;

        private readonly ExpressionsManagerSettings settings;
        
        public static ExpressionsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ExpressionsManager();
                }
                return instance;
            }
        }
        
        public static ExpressionsManagerSettings Settings => Instance.settings;

        private ExpressionsManager()
        {
            // Loaded by name from a Resources folder once, when the singleton is created. A
            // missing asset leaves Settings null and is not retried.
            settings = Resources.Load<ExpressionsManagerSettings>(SettingsAssetName);
        }
    }
}
