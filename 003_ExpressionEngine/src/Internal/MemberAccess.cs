namespace ExpressionEngine.Internal
{
	/// <summary>
	/// target.Name, a property or field of the target's value, or an enum value.
	/// </summary>
	public class MemberAccess : LogicalExpression
	{
		public readonly LogicalExpression Target;
		public readonly string Name;

		public MemberAccess(LogicalExpression target, string name)
		{
			Target = target;
			Name = name;
		}

		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
