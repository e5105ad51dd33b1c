using System.Collections.Generic;

namespace ExpressionEngine
{
	/// <summary>
	/// Implemented by an owner of formulas that declares the additional variables they may use.
	/// </summary>
	public interface IAdditionalVariablesCollector
	{
		void CollectAdditionalVariables(Dictionary<string, IAdditionalVariableInfo> additionalVariables);
	}
}
