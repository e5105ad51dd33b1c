using UnityEngine;

namespace EVROLIN.GPE
{
    /// <summary>
    /// The beam of light over an activated crystal; animateToTarget is off when it is rebuilt
    /// from a save, so it stands at once.
    /// </summary>
    public class LightBeam : MonoBehaviour
    {
        public bool animateToTarget = true;
    }
}
