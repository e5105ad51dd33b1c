/*
 * One-operand operators; the compiler treats any value but Not as negation.
 */
namespace ExpressionEngine.Internal
{
	public enum UnaryExpressionType
	{
		Not,
		Negate
	}
}
