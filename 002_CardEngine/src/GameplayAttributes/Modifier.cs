namespace GameplayAttributes
{
    /// <summary>
    /// A change to one attribute, applied on top of its base value or of its current value until
    /// its life span ends.
    /// </summary>
    public abstract class Modifier
    {
        public enum Target
        {
            BaseValue,
            CurrentValue
        }

        internal readonly AttributeDescriptor attribute;
        internal readonly Target target;
        internal readonly LifeSpan lifeSpan;
        /// <summary>
        /// For NumberOfBattles: the battles still to end before the modifier is removed.
        /// </summary>
        internal int battlesLeft;
        /// <summary>
        /// What added the modifier, for debugging.
        /// </summary>
        internal string source;

        protected Modifier(AttributeDescriptor attribute, Target target, LifeSpan lifeSpan, int lifeSpanCount)
        {
            this.attribute = attribute;
            this.target = target;
            this.lifeSpan = lifeSpan;
            battlesLeft = lifeSpanCount;
        }

        public abstract GenericValue Apply(GenericValue value);
    }
}
