/*
 * Modifier for number attributes that combines the incoming value with its fixed amount by adding,
 * multiplying or overriding. The result is stored back in GenericValue's float slot.
 */
namespace GameplayAttributes.Modifiers
{
    /// <summary>
    /// Adds to, multiplies or replaces the value of a number attribute.
    /// </summary>
    public class ValueModifier : Modifier
    {
        public enum Operation
        {
            Add,
            Multiply,
            Override
        }

        private readonly float value;
        private readonly Operation operation;

        public ValueModifier(AttributeDescriptor attribute, float value, Operation operation, Target target, LifeSpan lifeSpan, int lifeSpanCount)
            : base(attribute, target, lifeSpan, lifeSpanCount)
        {
            this.value = value;
            this.operation = operation;
        }

        public override GenericValue Apply(GenericValue value)
        {
            switch (operation)
            {
                case Operation.Add:
                    return GenericValue.FromValue(value.GetValueAsFloat() + this.value);
                case Operation.Multiply:
                    return GenericValue.FromValue(value.GetValueAsFloat() * this.value);
                // Override, and any operation value outside the enum, end here and drop the input.
                // With an amount of 3 and an input of 5: Add gives 8, Multiply gives 15 and
                // Override gives 3.
                default:
                    return GenericValue.FromValue(this.value);
            }
        }
    }
}
