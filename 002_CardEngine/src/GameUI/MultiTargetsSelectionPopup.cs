using UnityEngine;

namespace GameUI
{
    /// <summary>
    /// The popup in which the player picks the targets of a multi-target card.
    /// </summary>
    public class MultiTargetsSelectionPopup : MonoBehaviour
    {
    }
}
