using UnityEngine;

namespace DebugGUI
{
    public static class Helpers
    {
        private static int indent;

        /// <summary>
        /// A label and its value on one line of the debug panel.
        /// </summary>
        public static void LabelField(string label, object value)
        {
            GUILayout.Label(new string(' ', 4 * indent) + label + ": " + value);
        }

        /// <summary>
        /// The fields drawn until EndIndent are indented one step more.
        /// </summary>
        public static void BeginIndent()
        {
            indent++;
        }

        public static void EndIndent()
        {
            indent--;
        }
    }
}
