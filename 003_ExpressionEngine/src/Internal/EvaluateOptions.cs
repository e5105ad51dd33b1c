/*
 * Options with a single member, None, whose value is zero.
 */
namespace ExpressionEngine.Internal
{
	public enum EvaluateOptions
	{
		None
	}
}
