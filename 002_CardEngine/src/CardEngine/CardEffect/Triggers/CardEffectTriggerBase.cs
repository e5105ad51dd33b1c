/*
 * Serves as the base for pooled trigger payloads that expression code reads as a variable: a
 * trigger reports its runtime type and returns itself as the value.
 */
namespace CardEngine.CardEffect.Triggers
{
    public abstract class CardEffectTriggerBase : ExpressionEngine.IAdditionalVariableInfo
    {
        public System.Type GetVariableType()
        {
            return GetType();
        }

        public object GetVariableValue()
        {
            return this;
        }

        /// <summary>
        /// The pool calls this on release; subclasses call it first in their overrides so Source is
        /// cleared.
        /// </summary>
        public virtual void ResetCore()
        {
            Source = null;
        }

        public UnityEngine.ScriptableObject Source { get; set; }
    }
}
