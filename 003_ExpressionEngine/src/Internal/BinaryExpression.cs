/*
 * Tree node joining two operands with one operator; the compiler visits LeftExpression before
 * RightExpression, then widens the narrower numeric side to the other's type.
 */
namespace ExpressionEngine.Internal
{
	public class BinaryExpression : LogicalExpression
	{
		public readonly BinaryExpressionType Type;
		public readonly LogicalExpression LeftExpression;
		public readonly LogicalExpression RightExpression;

		public BinaryExpression(BinaryExpressionType type, LogicalExpression leftExpression, LogicalExpression rightExpression)
		{
			Type = type;
			LeftExpression = leftExpression;
			RightExpression = rightExpression;
		}

		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
