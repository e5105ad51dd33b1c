/*
 * Accept on each node calls back the Visit overload for its own type, so the method a visitor runs
 * follows the node's class. Children are walked left to right, with the condition before the
 * branches; an override that does not call base stops the walk at that node.
 */
namespace ExpressionEngine.Internal
{
	/// <summary>
	/// By default each Visit only visits the node's children, so a visitor overrides the nodes it
	/// looks for.
	/// </summary>
	public abstract class LogicalExpressionVisitor
	{
		public virtual void Visit(ValueExpression expression)
		{
		}

		public virtual void Visit(DefaultExpression expression)
		{
		}

		public virtual void Visit(BinaryExpression expression)
		{
			expression.LeftExpression.Accept(this);
			expression.RightExpression.Accept(this);
		}

		public virtual void Visit(UnaryExpression expression)
		{
			expression.Expression.Accept(this);
		}

		public virtual void Visit(TernaryExpression expression)
		{
			expression.Condition.Accept(this);
			expression.Then.Accept(this);
			expression.Else.Accept(this);
		}

		public virtual void Visit(Identifier expression)
		{
		}

		/// <summary>
		/// Name is a string, so only Target is walked.
		/// </summary>
		public virtual void Visit(MemberAccess expression)
		{
			expression.Target.Accept(this);
		}

		public virtual void Visit(Function expression)
		{
			foreach (LogicalExpression argument in expression.Arguments)
			{
				argument.Accept(this);
			}
		}

		public virtual void Visit(ScriptableObjectReference expression)
		{
		}
	}
}
