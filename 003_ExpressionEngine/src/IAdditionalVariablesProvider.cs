using System.Collections.Generic;

namespace ExpressionEngine
{
	/// <summary>
	/// Implemented by a context that gives its formulas additional variables, by name.
	/// </summary>
	public interface IAdditionalVariablesProvider
	{
		Dictionary<string, IAdditionalVariableInfo> AdditionalVariables { get; }
	}
}
