/*
 * Walks the whole tree through the base visitor's defaults and invokes the callback at each
 * reference to a known ScriptableObject, so one named twice is reported twice; lookup uses the
 * same settings dictionary as the compiler.
 */
using System;
using UnityEngine;

namespace ExpressionEngine.Internal
{
	/// <summary>
	/// Reports each known ScriptableObject the formula names. Unknown names are skipped.
	/// </summary>
	internal class ScriptableObjectVisitor : LogicalExpressionVisitor
	{
		private readonly Action<ScriptableObject> onScriptableObjectFound;

		public ScriptableObjectVisitor(Action<ScriptableObject> onScriptableObjectFound)
		{
			this.onScriptableObjectFound = onScriptableObjectFound;
		}

		public override void Visit(ScriptableObjectReference expression)
		{
			if (ExpressionsManager.Settings.KnownScriptableObjectsDictionnary.TryGetValue(expression.Name, out ScriptableObject scriptableObject))
			{
				onScriptableObjectFound(scriptableObject);
			}
		}
	}
}
