namespace ExpressionEngine.Internal
{
	/// <summary>
	/// A bare name: an additional variable, a property or field of the context, or an enum type
	/// when followed by a member.
	/// </summary>
	public class Identifier : LogicalExpression
	{
		public readonly string Name;

		public Identifier(string name)
		{
			Name = name;
		}

		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
