/*
 * Modifier for a bool attribute that ignores the incoming value. It always yields its fixed flag,
 * which GenericValue.FromValue stores as 1 or 0.
 */
namespace GameplayAttributes
{
    /// <summary>
    /// Sets a bool attribute to a value.
    /// </summary>
    public class BoolModifier : Modifier
    {
        private readonly bool value;

        public BoolModifier(BoolAttribute attribute, bool value, Target target, LifeSpan lifeSpan, int lifeSpanCount)
            : base(attribute, target, lifeSpan, lifeSpanCount)
        {
            this.value = value;
        }

        /// <summary>
        /// The incoming value is unused, so whatever came before is replaced.
        /// </summary>
        public override GenericValue Apply(GenericValue value)
        {
            return GenericValue.FromValue(this.value);
        }
    }
}
