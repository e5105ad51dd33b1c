using GameplayAttributes;

namespace ExpressionEngine
{
    /// <summary>
    /// A formula context that can read attributes, e.g.
    /// Attribute(CardUser.AttributesComponent, [Attributes/armor]).
    /// </summary>
    public class ContextWithAttributes : ExpressionContextBase
    {
        [ShowInExpressionDocumentation("Return the current value of an attribute")]
        public float Attribute(IAttributesComponent attributes, AttributeDescriptor attribute)
        {
            return attributes.GetCurrentValue(attribute).GetValueAsFloat();
        }
    }
}
