namespace ExpressionEngine.Internal
{
	/// <summary>
	/// A node of the tree the grammar builds from a formula.
	/// </summary>
	public abstract class LogicalExpression
	{
		public abstract void Accept(LogicalExpressionVisitor visitor);
	}
}
