using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ExpressionEngine.Internal;
using UnityEngine;

namespace ExpressionEngine
{
    /// <summary>
    /// Base class for all value expressions. most of the time, you don't need to inherit from this class. Not intended to be used directly.
    /// </summary>
    /// <typeparam name="ContextClass"></typeparam>
    /// <typeparam name="ReturnType"></typeparam>
    [Serializable]
    public class ValueExpression<ContextClass, ReturnType> : BaseExpression where ContextClass : ExpressionContextBase
    {
        /// <summary>
        /// One visitor is shared by every instance of this closed generic type, so it must be Reset
        /// before each use.
        /// </summary>
        private static IsConstVisitor isConstVisitor = new IsConstVisitor();
        private bool isConst;
        private ReturnType constResult;
        private Func<ContextClass, Dictionary<string, IAdditionalVariableInfo>, ReturnType> evaluator;
        /// <summary>
        /// One wrapper exists per closed generic type. Evaluate(delegate) overwrites its delegate
        /// on each call.
        /// </summary>
        private static readonly ContextAllocatorWrapper<ContextClass> contextAllocatorWrapper = new ContextAllocatorWrapper<ContextClass>();
	    
        /// <summary>
        /// The default value becomes the formula text, e.g. 5 becomes "5" and true becomes "True".
        /// </summary>
        public ValueExpression(ReturnType defaultValue)
        {
            expressionString = string.Format(CultureInfo.InvariantCulture, "{0}", defaultValue);
        }
        
        public ValueExpression()
        {
	        
        }
	    
        /// <inheritdoc />
        public override Type GetContextType()
        {
            return typeof(ContextClass);
        }

        /// <inheritdoc />
        public override Type GetReturnType()
        {
            return typeof(ReturnType);
        }

        /// <inheritdoc />
        public override string Validate(Dictionary<string,IAdditionalVariableInfo> additionalVariables)
        {
            // Null text is replaced by the formatted default, e.g. "0" for int or "False" for
            // bool.
            if (expressionString == null)
            {
                expressionString = string.Format("{0}", default(ReturnType));
            }

            // Cleared so ToLambda reparses the current text instead of a cached tree.
            parsedExpression = null;

            // An empty string means the formula is valid. Exception types not caught below
            // propagate to the caller.
            string error = "";
            try
            {
                ToLambda<ContextClass, ReturnType>(additionalVariables);
            }
            catch (ArgumentException ae)
            {
                error = ae.Message;
            }
            catch (EvaluationException ee)
            {
                error = ee.Message;
            }
            catch (MissingMethodException mme)
            {
                error = mme.Message;
            }
            catch (InvalidOperationException ie)
            {
                error = ie.Message;
            }
            return error;
        }

        /// <summary>
        /// Counts the minimum single-character inserts, deletes and substitutions, e.g. "kitten" to
        /// "sitting" gives 3.
        /// </summary>
        private static int LevenshteinDistance(string a, string b)
        {
	        if (string.IsNullOrEmpty(a)) return b.Length;
	        if (string.IsNullOrEmpty(b)) return a.Length;

	        var d = new int[a.Length + 1, b.Length + 1];
	        for (int i = 0; i <= a.Length; i++) d[i, 0] = i;
	        for (int j = 0; j <= b.Length; j++) d[0, j] = j;

	        for (int i = 1; i <= a.Length; i++)
	        {
		        for (int j = 1; j <= b.Length; j++)
		        {
			        int cost = (a[i - 1] == b[j - 1]) ? 0 : 1;
			        d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + cost);
		        }
	        }
	        return d[a.Length, b.Length];
        }

        /// <summary>
        /// Recompiles on the first call and on every call outside play mode. It returns the context
        /// only when one was allocated to read additional variables, otherwise null, so the caller
        /// does not allocate twice.
        /// </summary>
        private ContextClass PrepareEvaluate(IContextAllocator<ContextClass> contextAllocator)
        {
	        ContextClass context = null;
	        // we cannot cache the lambda in edit mode because we can have a different context allocator which may have
	        // different additional variables in use
			if (evaluator == null || !Application.isPlaying)
	        {
		        // this shouldn't happen in playmode but it can happen in edit mode, for some reason OnValidate doesn't get call if the SO is recreated so we compile the expression here to be safe
		        parsedExpression = null;
		        parsedExpression = Compile(expressionString);
		        isConstVisitor.Reset();
		        parsedExpression.Accept(isConstVisitor);
		        isConst = isConstVisitor.IsConst;

		        // A constant formula is run once with a null context and null params, and its
		        // result is cached.
		        if (isConst)
		        {
			        evaluator = ToLambda<ContextClass, ReturnType>(null);
			        constResult = evaluator(null, null);
		        }
		        else
		        {
			        Dictionary<string, IAdditionalVariableInfo> additionalParams = null;
			        // Only contexts implementing IAdditionalVariablesProvider supply variables for
			        // building the lambda. A null allocator gives a null context and therefore no
			        // variables.
			        if (typeof(IAdditionalVariablesProvider).IsAssignableFrom(typeof(ContextClass)))
			        {
				        context = contextAllocator == null ? default(ContextClass) : contextAllocator.Allocate();
				        additionalParams = (context as IAdditionalVariablesProvider)?.AdditionalVariables;
			        }
			        evaluator = ToLambda<ContextClass, ReturnType>(additionalParams);
		        }
	        }
	        return context;
        }

        /// <summary>
        /// Evaluate the expression with the given context allocator delegate.
        /// </summary>
        /// <param name="contextAllocator">The delegate that allocates the context. (context allocator delegates are in the form () => new ConcreteContextClass() or () => { ...;return new ConcreteContextClass(); })</param>
        /// <returns></returns>
        public ReturnType Evaluate(ContextAllocator<ContextClass> contextAllocator)
        {
	        contextAllocatorWrapper.SetLambda(contextAllocator);
	        return Evaluate(contextAllocatorWrapper);
        }

        /// <summary>
        /// Evaluate the expression with the given context allocator.
        /// </summary>
        /// <param name="contextAllocator">The context allocator to use.</param>
        /// <returns></returns>
        public ReturnType Evaluate(IContextAllocator<ContextClass> contextAllocator)
        {
	        var context = PrepareEvaluate(contextAllocator);
	        if (isConst)
	        {
		        return constResult;
	        }
	        Dictionary<string, IAdditionalVariableInfo> additionalParams = null;
	        // Allocates here when PrepareEvaluate did not, because the evaluator was cached or the
	        // context is not a provider.
	        if (context == null)
	        {
		        context = contextAllocator.Allocate();
	        }
	        if (context is IAdditionalVariablesProvider variablesProvider)
	        {
		        additionalParams = variablesProvider.AdditionalVariables;
	        }

	        // Only NullReferenceException is caught: it is logged with the formula text and
	        // default is returned. Other exceptions propagate.
	        try
	        {
		        return evaluator(context, additionalParams);
	        }
	        catch (NullReferenceException e)
	        {
		        Debug.LogError(e.Message + " while evaluating expression: \"" + expressionString + "\"");
		        return default;
	        }
        }

        /// <summary>
        /// Compiles if needed with no allocator, then reports true only for a constant formula.
        /// </summary>
        public bool TryEvaluateConst(out ReturnType result)
        {
	        PrepareEvaluate(null);
	        if (isConst)
	        {
		        result = constResult;
		        return true;
	        }
	        result = default(ReturnType);
	        return false;
        }
    }

    /// <summary>
    /// Floating point <see cref="ValueExpression{ContextClass,ReturnType}"/>.
    /// </summary>
    /// <typeparam name="TContext"></typeparam>
    [Serializable]
    public class FloatExpression<TContext> : ValueExpression<TContext, float> where TContext : ExpressionContextBase
    {
        //this constructor is mandatory, otherwise we can't construct these expressions from the inspector
        public FloatExpression(float defaultValue) : base(defaultValue)
        {
        }

        public FloatExpression()
        {
        }
    }

    /// <summary>
    /// Integral <see cref="ValueExpression{ContextClass,ReturnType}"/>.
    /// </summary>
    /// <typeparam name="TContext"></typeparam>
    [Serializable]
    public class IntExpression<TContext> : ValueExpression<TContext, int> where TContext : ExpressionContextBase
    {
        public IntExpression(int defaultValue) : base(defaultValue)
        {
        }

        /// <summary>
        /// Leaves the text null until Validate substitutes the formatted default, "0".
        /// </summary>
        public IntExpression()
        {
        }
    }

    /// <summary>
    /// Boolean <see cref="ValueExpression{ContextClass,ReturnType}"/>.
    /// </summary>
    /// <typeparam name="TContext"></typeparam>
    [Serializable]
    public class BoolExpression<TContext> : ValueExpression<TContext, bool> where TContext : ExpressionContextBase
    {
        public BoolExpression(bool defaultValue) : base(defaultValue)
        {
        }

        public BoolExpression()
        {
        }
    }
}
