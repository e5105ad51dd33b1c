using UnityEngine;

namespace EVROLIN.GPE
{
    /// <summary>
    /// Marks, inside a landmark, where a new run may start: the main hero lands there.
    /// </summary>
    public class StartingPosition : MonoBehaviour
    {
    }
}
