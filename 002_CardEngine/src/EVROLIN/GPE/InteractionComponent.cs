using UnityEngine;

namespace EVROLIN.GPE
{
    /// <summary>
    /// Lets the group interact with its object (a cast-away hero, a camp) from the cells around it.
    /// Stand-in until the screens issue brings its own: the run only enables and disables it.
    /// </summary>
    public class InteractionComponent : MonoBehaviour
    {
        public void GenerateAnchorsAroundGameObject()
        {
        }
    }
}
