/*
 * Adds a debug GUI panel to the life component that shows life over max life and armor. Its
 * buttons call Heal and Kill directly.
 */
using GameplayAttributes;
using UnityEngine;

namespace EVROLIN
{
    //--------------------------------------------------------------------------------------------------
    public class LifeComponent : BaseLifeComponent, DebugGUI.IDrawDebugGUI
    {
        public string GetDebugGUIName()
        {
            return "LifeComponent";
        }

        public void DrawDebugGUI()
        {
            DebugGUI.Helpers.LabelField("Life", $"{Life}/{MaxLife}");
            DebugGUI.Helpers.LabelField("Armor", Armor);
            if (GUILayout.Button("Heal"))
            {
                Heal();
            }

            if (GUILayout.Button("Kill"))
            {
                // Kill receives a default value, with no information about the source of the
                // damage.
                Kill(default);
            }
        }
    }
}
