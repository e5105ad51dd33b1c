/*
 * Inspector-authored test that reads an attribute's current value as a float and compares it with
 * a fixed number using the chosen operator.
 */
using System;
using UnityEngine;

namespace GameplayAttributes
{
    /// <summary>
    /// Compares the current value of an attribute with a number, e.g. armor &gt;= 5.
    /// </summary>
    [Serializable]
    public class SerializedCondition
    {
        public enum Operator
        {
            Equal,
            NotEqual,
            Less,
            LessOrEqual,
            Greater,
            GreaterOrEqual
        }

        [SerializeField] private AttributeDescriptor attribute;
        [SerializeField] private Operator comparison;
        [SerializeField] private float value;

        public bool IsTrue(IAttributesComponent attributesComponent)
        {
            // Reading the float means a bool attribute compares as 1 or 0, so Equal with 1 tests
            // for true.
            float currentValue = attributesComponent.GetCurrentValue(attribute).GetValueAsFloat();
            switch (comparison)
            {
                case Operator.Equal:
                    // Exact float equality: a current value of 4.9999 is not equal to 5.
                    return currentValue == value;
                case Operator.NotEqual:
                    return currentValue != value;
                case Operator.Less:
                    return currentValue < value;
                case Operator.LessOrEqual:
                    return currentValue <= value;
                case Operator.Greater:
                    return currentValue > value;
                // GreaterOrEqual lands here, and so does any operator value outside the enum,
                // which therefore behaves as >=.
                default:
                    return currentValue >= value;
            }
        }
    }
}
