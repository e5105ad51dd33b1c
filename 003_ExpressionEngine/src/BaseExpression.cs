using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using ExpressionEngine.Internal;
using UnityEngine;

namespace ExpressionEngine
{
	/// <summary>
	/// Unity serializes only expressionString. parsedExpression is rebuilt lazily from that text
	/// whenever it is null.
	/// </summary>
	[Serializable]
	public abstract class BaseExpression
	{
		[SerializeField]
		protected string expressionString;

		protected LogicalExpression parsedExpression;

		protected static readonly EvaluateOptions options = EvaluateOptions.None;

		public abstract string Validate(Dictionary<string, IAdditionalVariableInfo> additionalVariables);

		public abstract Type GetContextType();

		public abstract Type GetReturnType();

		private static bool IsNumeric(Type t)
		{
			return t == typeof(byte) ||
			       t == typeof(sbyte) ||
			       t == typeof(short) ||
			       t == typeof(ushort) ||
			       t == typeof(int) ||
			       t == typeof(uint) ||
			       t == typeof(long) ||
			       t == typeof(ulong) ||
			       t == typeof(float) ||
			       t == typeof(double) ||
			       t == typeof(decimal);
		}

		/// <summary>
		/// Determines if a numeric conversion of the expression result is accepted.
		/// We allow:
		///  - identical types
		///  - integral -> integral (incl. 64-bit) or float/double
		///  - float/double -> integral or float/double
		///  - integral -> decimal
		/// </summary>
		private static bool IsSafeNumericConversion(Type from, Type to)
		{
			// Non-numeric pairs are rejected here. Reference conversions are accepted separately
			// by the caller through IsAssignableFrom.
			if (!IsNumeric(from) || !IsNumeric(to)) return false;
			if (from == to) return true;

			// Group categories
			bool fromIsIntegral = from == typeof(int) || from == typeof(uint) || from == typeof(short) || from == typeof(ushort) || from == typeof(byte) || from == typeof(sbyte) || from == typeof(long) || from == typeof(ulong);
			bool toIsIntegral = to == typeof(int) || to == typeof(uint) || to == typeof(short) || to == typeof(ushort) || to == typeof(byte) || to == typeof(sbyte) || to == typeof(long) || to == typeof(ulong);

			if (fromIsIntegral)
			{
				if (to == typeof(float) || to == typeof(double)) return true; // integral -> floating
				if (toIsIntegral) return true; // integral family conversions allowed (incl 64-bit)
			}

			// Floating to integral is accepted, and Expression.Convert truncates toward zero, so
			// 2.7 becomes 2.
			if ((from == typeof(float) || from == typeof(double)) && (toIsIntegral || to == typeof(float) || to == typeof(double)))
			{
				return true; // floating -> integral or floating
			}

			// To decimal from anything integral
			if (to == typeof(decimal))
			{
				// A decimal target accepts only integral sources. A decimal source reaches here
				// for any other target and is rejected.
				return fromIsIntegral; // from floating to decimal => potential precision loss
			}

			return false;
		}
		
		
		/// <summary>
		/// Succeeds only when the runtime type is exactly ValueExpression&lt;ContextClass,
		/// ReturnType&gt;. For example, an IntExpression asked for a float logs an error and
		/// returns 0f.
		/// </summary>
		public static ReturnType EvaluateExpression<ReturnType, ContextClass>(BaseExpression expression, ContextAllocator<ContextClass> contextAllocator) where ContextClass : ExpressionContextBase
		{
			if (expression is ValueExpression<ContextClass, ReturnType> valueExpression)
			{
				return valueExpression.Evaluate(contextAllocator);
			}
			Debug.LogError("Can't evaluate expression : " + expression.expressionString);
			return default(ReturnType);
			
		}
		
		/// <summary>
		/// Builds a delegate (ctx, params) =&gt; result, parsing the text first if needed.
		/// additionalVariables is handed to the visitor while the tree is built. The compiled
		/// delegate receives a dictionary again as its second argument on every call.
		/// </summary>
		protected Func<TContext, Dictionary<string, IAdditionalVariableInfo>, TResult> ToLambda<TContext, TResult>(Dictionary<string, IAdditionalVariableInfo> additionalVariables)
		{
			if (parsedExpression == null)
			{
				parsedExpression = Compile(expressionString);
			}
			ParameterExpression contextParameter = Expression.Parameter(typeof(TContext), "ctx");
			ParameterExpression paramsParameter = Expression.Parameter(typeof(Dictionary<string, IAdditionalVariableInfo>), "params");
			LambdaExpressionVistor lambdaExpressionVistor = new LambdaExpressionVistor(contextParameter, options, additionalVariables, paramsParameter, typeof(TResult));
			parsedExpression.Accept(lambdaExpressionVistor);
			Expression expression = lambdaExpressionVistor.Result;
			// A result of a different type is wrapped in Expression.Convert when assignable or an
			// allowed numeric pair. For example, an int result becomes float for a float
			// expression. Any other mismatch throws ArgumentException, which Validate turns into
			// error text.
			if (expression.Type != typeof(TResult))
			{
				Type to = typeof(TResult);
				Type from = expression.Type;
				bool implicitAssignable = to.IsAssignableFrom(from);
				bool safeNumeric = IsSafeNumericConversion(from, to);

				if (implicitAssignable || safeNumeric)
				{
					expression = Expression.Convert(expression, to);
				}
				else
				{
					throw new ArgumentException("Invalid return type: expression yields '" + from.FullName + "' but '" + to.FullName + "' is required.");
				}
			}
			return Expression
				.Lambda<Func<TContext, Dictionary<string, IAdditionalVariableInfo>, TResult>>(expression, new ParameterExpression[2]
				{
					contextParameter,
					paramsParameter
				})
				.Compile();
		}

		/// <summary>
		/// Two passes: a fast SLL parse that bails on the first error, then an LL re-parse with
		/// normal recovery used only to gather detailed messages. Any reported error throws
		/// EvaluationException.
		/// </summary>
		protected static LogicalExpression Compile(string expression)
		{
			ExpressionEngineLexer lexer = new ExpressionEngineLexer(CharStreams.fromString(expression));
			var lexerErrorListener = new ErrorListener<int>();
			// This listener stays attached through lexer.Reset, so it collects lexer errors from
			// both passes.
			lexer.AddErrorListener(lexerErrorListener);
			
			CommonTokenStream tokens = new CommonTokenStream(lexer);
			ExpressionEngineParser parser = new ExpressionEngineParser(tokens);
			//If the parser was in LL(*) mode, it would take too long when an expression is incorrect.
			parser.Interpreter.PredictionMode = PredictionMode.SLL;
			ErrorListener<IToken> secondChanceErrorListener = new ErrorListener<IToken>();
			
			//By default, the ANTLR(*) will report and recover from errors during parsing.
			//On the contrary, we don't want to recover anything, we want to stop the process and report the error.
			//This is why we remove all errors listeners and set an error handler(we left Sync error handling because the other implementation fails to report errors in some cases)
			//See https://stackoverflow.com/questions/37270393/how-to-make-antlr4-stop-parsing-once-an-error-is-found
			parser.RemoveErrorListeners();
			parser.ErrorHandler = new BailErrorStrategy();

			LogicalExpression logicalExpression = null;
			try
			{
				var parserContext = parser.expression();
				logicalExpression = parserContext.value;
			}
			catch (ParseCanceledException e)
			{
				//Setting the parser in LL(*) mode to get the most detailed error message
				//https://github.com/antlr/antlr4/blob/master/doc/faq/general.md#2-how-can-i-optimize-my-parser-speed-in-special-cases-when-my-parser-needs-to-exhaustively-run-expressions-against-large-numbers-of-ifstatement-rule-grammars
				
				//reset lexer/parser state
				lexer.Reset();
				// Drops the tokens the first pass buffered, which the restarted lexer would
				// otherwise append a second time.
				tokens.SetTokenSource(lexer);
				// Both resets rewind to the start of the input, so the second pass reparses the
				// whole text.
				parser.Reset();
				
				//set strategies and prediction mode
				parser.ErrorHandler = new DefaultErrorStrategy();
				parser.Interpreter.PredictionMode = PredictionMode.LL;
				
				//Setting the parser mode to perform syntaxic aglomeration to replace the default "extraneous input found" error
				parser.SetSyntaxicAglomerationMode(true);
				
				parser.AddErrorListener(secondChanceErrorListener);
				var parserContext = parser.expression();
				logicalExpression = parserContext.value;
			}
			// Any reported message fails the compile, even when the SLL pass succeeded, for
			// example on lexer-only errors.
			if (secondChanceErrorListener.Errors.Count > 0 || lexerErrorListener.Errors.Count > 0)
			{
				// Union drops repeated message strings, so an error reported in both passes with
				// identical text appears once.
				throw new EvaluationException(string.Join(Environment.NewLine, lexerErrorListener.Errors.Select(e => e.ToString()).Union(secondChanceErrorListener.Errors.Select(e => e.ToString()))));
			}

			return logicalExpression;
		}
		
		/// <summary>
		/// Parses on demand, so a syntax error throws EvaluationException here as well.
		/// </summary>
		public void CollectScriptableObjects(Action<ScriptableObject> onScriptableObjectFound)
		{
			if (parsedExpression == null)
			{
				parsedExpression = Compile(expressionString);
			}
			ScriptableObjectVisitor scriptableObjectVisitor = new ScriptableObjectVisitor(onScriptableObjectFound);
			parsedExpression.Accept(scriptableObjectVisitor);
		}

		public override string ToString()
		{
			return expressionString;
		}
	}
}
