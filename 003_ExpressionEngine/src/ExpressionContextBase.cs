using System;
using UnityEngine;

namespace ExpressionEngine
{
    /// <summary>
    /// Base class to derive from. Properties and methods marked with the <see cref="ShowInExpressionDocumentationAttribute"/> will be shown in the documentation. Methods returning a value are usable in the expressions.
    /// </summary>
    public abstract class ExpressionContextBase
    {
	    /// <summary>
	    /// Lets formulas refer to Null while keeping it out of the generated documentation.
	    /// </summary>
	    [ShowInExpressionDocumentation(showInDocumentation:false)]
	    public object Null => null;

	    [ShowInExpressionDocumentation("Clamp a value between two values", true, true)]
	    public float Clamp(float value, float min, float max)
	    {
		    return Mathf.Clamp(value, min, max);
	    }
	    
	    [ShowInExpressionDocumentation("Return a normalized value between 0 and 1", true, true)]
	    public float NormalizedValue(float value, float min, float max)
	    {
		    // Equal bounds return 0 instead of dividing by zero. Otherwise NormalizedValue(5, 0,
		    // 10) gives 0.5, and values outside the range clamp to 0 or 1.
		    if (Mathf.Approximately(min, max))
		    {
			    return 0f;
		    }
		    return Mathf.Clamp01((value - min) / (max - min));
	    }
	    
	    [ShowInExpressionDocumentation("Return a table element selected by integer value, value is clamped between 0 and the table length and use as an index. Example: Steps(myValue, 1, 2, 3)", true, true)]
	    public float Steps(int value, params float[] table)
	    {
		    if (table == null || table.Length == 0)
		    {
			    return 0f;
		    }
		    // The index is clamped: Steps(7, 1, 2, 3) returns 3 and Steps(-1, 1, 2, 3) returns 1.
		    if (value < 0) value = 0;
		    if (value >= table.Length) value = table.Length - 1;
		    return table[value];
	    }

	    [ShowInExpressionDocumentation("Return a table element selected by normalized value. If the value fall between two elements, the returned element is interpolated between them.", true, true)]
	    public float Steps(float value, params float[] table)
	    {
		    if (table == null || table.Length == 0)
		    {
			    return 0f;
		    }
		    if (value <= 0f)
		    {
			    return table[0];
		    }
		    if (value >= 1f)
		    {
			    return table[table.Length - 1];
		    }
		    // table is assumed evenly spaced on [0,1] (length >= 2)
		    float scaled = value * (table.Length - 1);
		    int index = Mathf.FloorToInt(scaled);
		    float frac = scaled - index; // fractional
		    // A single-element table gets here with index 0 and returns its only element.
		    if (index >= table.Length - 1)
		    {
			    return table[table.Length - 1];
		    }
		    return Mathf.Lerp(table[index], table[index + 1], frac);
	    }
	    
	    [ShowInExpressionDocumentation(showInDocumentation:true)]
		public bool HasFlag(Enum value, Enum flag)
		{
			if (value == null || flag == null)
				return false;

			ulong v = Convert.ToUInt64(value);
			ulong f = Convert.ToUInt64(flag);

			// True only when every bit of flag is set in value, so a zero flag always gives true.
			return (v & f) == f;
		}
    }

    /// <summary>
    /// A null <see cref="ExpressionContextBase"/> derived class. Use this type when instancing a <see cref="ValueExpression{ContextClass,ReturnType}"/> if you don't need context.
    /// </summary>
    [Serializable]
    public class NullContext:ExpressionContextBase
    {

    }
}
