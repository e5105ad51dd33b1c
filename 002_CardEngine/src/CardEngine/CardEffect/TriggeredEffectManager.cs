/*
 * Declares a MonoBehaviour component with no fields or methods of its own.
 */
using UnityEngine;

namespace CardEngine.CardEffect {
    public class TriggeredEffectManager : MonoBehaviour {
    }
}
