/*
 * Tree node for a conditional choice; the compiler builds Condition unchanged and widens Then and
 * Else to one numeric type before choosing.
 */
namespace ExpressionEngine.Internal
{
	/// <summary>
	/// condition ? then : else
	/// </summary>
	public class TernaryExpression : LogicalExpression
	{
		public readonly LogicalExpression Condition;
		public readonly LogicalExpression Then;
		public readonly LogicalExpression Else;

		public TernaryExpression(LogicalExpression condition, LogicalExpression then, LogicalExpression @else)
		{
			Condition = condition;
			Then = then;
			Else = @else;
		}

		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
