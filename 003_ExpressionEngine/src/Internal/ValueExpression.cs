namespace ExpressionEngine.Internal
{
	/// <summary>
	/// A literal: an int, a float or a bool.
	/// </summary>
	public class ValueExpression : LogicalExpression
	{
		public readonly object Value;

		public ValueExpression()
		{
		}

		public ValueExpression(object value)
		{
			Value = value;
		}

		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
