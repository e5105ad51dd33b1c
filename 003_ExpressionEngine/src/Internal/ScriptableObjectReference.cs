namespace ExpressionEngine.Internal
{
	/// <summary>
	/// [Prefix/Name]: a ScriptableObject known to <see cref="ExpressionsManagerSettings"/>.
	/// </summary>
	public class ScriptableObjectReference : LogicalExpression
	{
		public readonly string Name;

		public ScriptableObjectReference(string name)
		{
			Name = name;
		}

		public override void Accept(LogicalExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
