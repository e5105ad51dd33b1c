/*
 * Tree node applying Type to its single child; the compiler maps Not to Expression.Not and Negate
 * to Expression.Negate.
 */
namespace ExpressionEngine.Internal
{
	public class UnaryExpression : LogicalExpression
	{
		public readonly UnaryExpressionType Type;
		public readonly LogicalExpression Expression;

		public UnaryExpression(UnaryExpressionType type, LogicalExpression expression)
		{
			Type = type;
			Expression = expression;
		}

		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
