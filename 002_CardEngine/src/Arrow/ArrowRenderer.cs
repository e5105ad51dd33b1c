using UnityEngine;

namespace Arrow
{
    /// <summary>
    /// The arrow drawn from a card to its target while it is aimed; nothing is drawn in this build.
    /// </summary>
    public class ArrowRenderer : MonoBehaviour
    {
    }
}
