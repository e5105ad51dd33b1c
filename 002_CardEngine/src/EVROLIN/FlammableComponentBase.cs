/*
 * Holds the burn state shared with subclasses. StartFire moves only from Idle to Burning, so it
 * returns true once until a subclass resets the state.
 */
using UnityEngine;

namespace EVROLIN
{
    //-------------------------------------------------------------------------
    public abstract class FlammableComponentBase : MonoBehaviour
    {
        protected enum State { Idle, Burning, WaitForFxEnd, Burned }

        protected State state = State.Idle;

        public bool IsIdle => state == State.Idle;

        public abstract float FirePropagationTime { get; }

        public virtual bool StartFire()
        {
            if (IsIdle)
            {
                state = State.Burning;
                return true;              
            }
            else
            {
                return false;
            }
        }
    }
}
