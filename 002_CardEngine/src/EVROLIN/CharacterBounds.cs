using UnityEngine;

namespace EVROLIN
{
    //--------------------------------------------------------------------------------------------------
    /// <summary>
    /// The size of a character, for what is placed on it (effects, icons).
    /// </summary>
    public class CharacterBounds : MonoBehaviour
    {
        [SerializeField] private float characterHeight = 2.0f;

        public float GetCharacterHeight()
        {
            return characterHeight;
        }
    }
}
