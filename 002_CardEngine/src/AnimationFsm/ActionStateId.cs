using System;
using UnityEngine;

namespace AnimationFsm
{
    /// <summary>
    /// Names an action state of the character's animation state machine.
    /// </summary>
    [Serializable]
    public struct ActionStateId
    {
        [SerializeField] private string name;

        public override string ToString() => name;
    }
}
