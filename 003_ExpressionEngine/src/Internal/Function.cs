using System.Collections.Generic;

namespace ExpressionEngine.Internal
{
	/// <summary>
	/// A call of one of the context's methods.
	/// </summary>
	public class Function : LogicalExpression
	{
		public readonly string Name;
		public readonly List<LogicalExpression> Arguments = new List<LogicalExpression>();

		public Function(string name)
		{
			Name = name;
		}

		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
