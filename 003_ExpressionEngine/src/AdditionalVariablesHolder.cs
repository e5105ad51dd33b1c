using System;

namespace ExpressionEngine
{
    /// <summary>
    /// A simple implementation of <see cref="IAdditionalVariableInfo"/> that holds a type and value.
    /// </summary>
    public class AdditionalVariablesHolder : IAdditionalVariableInfo
    {
        /// <summary>
        /// The type is fixed at construction and is reported even while the value is null, so a
        /// variable can be typed without holding a value.
        /// </summary>
        private readonly Type type;

        private readonly object value;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdditionalVariablesHolder"/> class.
        /// </summary>
        /// <param name="type">The type of the variable.</param>
        /// <param name="value">The value of the variable. Can be null.</param>
        public AdditionalVariablesHolder(Type type, object value = null)
        {
            this.type = type;
            this.value = value;
        }

        /// <inheritdoc />
        public Type GetVariableType()
        {
            return type;
        }

        /// <inheritdoc />
        public object GetVariableValue()
        {
            return value;
        }
    }
}
