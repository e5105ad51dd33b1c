using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DebugGUI
{
    /// <summary>
    /// The debug window: lists the panels of the scene by name and draws the chosen one.
    /// </summary>
    public class DebugGUIWindow : MonoBehaviour
    {
        private IDrawDebugGUI selectedPanel;

        /// <summary>
        /// The enabled components of the scene that draw a panel, in the order they were made.
        /// </summary>
        public static List<IDrawDebugGUI> Panels => FindObjectsOfType<MonoBehaviour>().OfType<IDrawDebugGUI>().ToList();

        private void OnGUI()
        {
            List<IDrawDebugGUI> panels = Panels;
            foreach (IDrawDebugGUI panel in panels)
            {
                if (GUILayout.Button(panel.GetDebugGUIName()))
                {
                    selectedPanel = panel;
                }
            }

            if (selectedPanel != null && panels.Contains(selectedPanel))
            {
                GUILayout.Label($"-- {selectedPanel.GetDebugGUIName()} --");
                selectedPanel.DrawDebugGUI();
            }
        }
    }
}
