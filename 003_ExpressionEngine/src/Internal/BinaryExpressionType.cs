/*
 * Two-operand operators; And and Or compile to short-circuit AndAlso and OrElse.
 */
namespace ExpressionEngine.Internal
{
	public enum BinaryExpressionType
	{
		And,
		Or,
		Equal,
		NotEqual,
		Lesser,
		LesserOrEqual,
		Greater,
		GreaterOrEqual,
		Plus,
		Minus,
		Times,
		Div,
		Modulo
	}
}
