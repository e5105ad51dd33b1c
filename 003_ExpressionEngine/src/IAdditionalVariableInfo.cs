using System;

namespace ExpressionEngine
{
	/// <summary>
	/// A variable a formula can name besides the context's members. Its type is read when the
	/// formula is compiled and its value each time it runs.
	/// </summary>
	public interface IAdditionalVariableInfo
	{
		Type GetVariableType();

		object GetVariableValue();
	}
}
