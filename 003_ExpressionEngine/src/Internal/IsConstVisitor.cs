namespace ExpressionEngine.Internal
{
	/// <summary>
	/// A formula is constant when it reads no context, additional variable or asset.
	/// </summary>
	internal class IsConstVisitor : LogicalExpressionVisitor
	{
		public bool IsConst { get; private set; } = true;

		public void Reset()
		{
			IsConst = true;
		}

		public override void Visit(Identifier expression)
		{
			IsConst = false;
		}

		public override void Visit(Function expression)
		{
			IsConst = false;
		}

		public override void Visit(ScriptableObjectReference expression)
		{
			IsConst = false;
		}
	}
}
