using UnityEngine;

namespace GameplayAttributes
{
    /// <summary>
    /// Editor marker: draws an int field as a value of the attribute found at the given path.
    /// </summary>
    public class GameplayAttributeValuePropertyDrawerAttribute : PropertyAttribute
    {
        public GameplayAttributeValuePropertyDrawerAttribute(string attributePath)
        {
        }
    }
}
