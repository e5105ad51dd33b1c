/*
 * Base descriptor for attributes whose value type is equatable, like int.
 */
using System;

namespace GameplayAttributes
{
    public abstract class ValueAttribute<T> : AttributeDescriptor<T> where T : IEquatable<T>
    {
    }
}
