using UnityEngine;

namespace DebugGUI
{
    public static class Helpers
    {
        /// <summary>
        /// A label and its value on one line of the debug panel.
        /// </summary>
        public static void LabelField(string label, object value)
        {
            GUILayout.Label(label + ": " + value);
        }
    }
}
