/*
 * Compiles the formula tree into a System.Linq.Expressions body. Each Visit leaves its node's
 * expression in the shared Result property, so a parent must copy Result into a local after
 * visiting each child and before visiting the next. Context members, methods, enum values and
 * ScriptableObjects are bound by reflection or lookup while the tree is built; only additional
 * variable values are read when the compiled formula runs. Numeric operands widen along
 * NumericTypes, and a call picks the overload with the lowest conversion score.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

namespace ExpressionEngine.Internal
{
	/// <summary>
	/// Turns the tree into the body of (ctx, params) =&gt; result. Names are resolved while the
	/// tree is visited, so an unknown name throws here and Validate reports it.
	/// </summary>
	internal class LambdaExpressionVistor : LogicalExpressionVisitor
	{
		/// <summary>
		/// Implicit numeric widening, narrowest first: an int meeting a float becomes a float.
		/// </summary>
		private static readonly Type[] NumericTypes = { typeof(int), typeof(long), typeof(float), typeof(double) };

		/// <summary>
		/// Member and method lookups use this parameter's declared Type, not the runtime class of
		/// the object passed in.
		/// </summary>
		private readonly ParameterExpression context;
		private readonly Dictionary<string, IAdditionalVariableInfo> additionalVariables;
		/// <summary>
		/// Indexed by variable name, through its Item indexer, when the formula runs.
		/// </summary>
		private readonly ParameterExpression parameters;
		/// <summary>
		/// Only DefaultExpression nodes use it: they yield default(resultType), such as 0 for int.
		/// </summary>
		private readonly Type resultType;

		public Expression Result { get; private set; }

		public LambdaExpressionVistor(ParameterExpression context, EvaluateOptions options, Dictionary<string, IAdditionalVariableInfo> additionalVariables, ParameterExpression parameters, Type resultType)
		{
			this.context = context;
			this.additionalVariables = additionalVariables;
			this.parameters = parameters;
			this.resultType = resultType;
		}

		public override void Visit(ValueExpression expression)
		{
			// The constant takes the value's runtime type, so int and float literals keep their
			// types; a null value gives a constant typed object.
			Result = Expression.Constant(expression.Value);
		}

		public override void Visit(DefaultExpression expression)
		{
			Result = Expression.Default(resultType);
		}

		public override void Visit(BinaryExpression expression)
		{
			expression.LeftExpression.Accept(this);
			Expression left = Result;
			expression.RightExpression.Accept(this);
			Expression right = Result;
			// Example: 2 * 1.5 with an int and a float literal converts the left side to float;
			// the factory methods below throw when the operand types differ.
			Promote(ref left, ref right);
			switch (expression.Type)
			{
				case BinaryExpressionType.And: Result = Expression.AndAlso(left, right); break;
				case BinaryExpressionType.Or: Result = Expression.OrElse(left, right); break;
				case BinaryExpressionType.Equal: Result = Expression.Equal(left, right); break;
				case BinaryExpressionType.NotEqual: Result = Expression.NotEqual(left, right); break;
				case BinaryExpressionType.Lesser: Result = Expression.LessThan(left, right); break;
				case BinaryExpressionType.LesserOrEqual: Result = Expression.LessThanOrEqual(left, right); break;
				case BinaryExpressionType.Greater: Result = Expression.GreaterThan(left, right); break;
				case BinaryExpressionType.GreaterOrEqual: Result = Expression.GreaterThanOrEqual(left, right); break;
				case BinaryExpressionType.Plus: Result = Expression.Add(left, right); break;
				case BinaryExpressionType.Minus: Result = Expression.Subtract(left, right); break;
				case BinaryExpressionType.Times: Result = Expression.Multiply(left, right); break;
				case BinaryExpressionType.Div: Result = Expression.Divide(left, right); break;
				case BinaryExpressionType.Modulo: Result = Expression.Modulo(left, right); break;
			}
		}

		public override void Visit(UnaryExpression expression)
		{
			expression.Expression.Accept(this);
			// Expression.Not is logical on bool and bitwise on integers; every Type but Not builds
			// a negation.
			Result = expression.Type == UnaryExpressionType.Not ? Expression.Not(Result) : Expression.Negate(Result);
		}

		public override void Visit(TernaryExpression expression)
		{
			expression.Condition.Accept(this);
			Expression condition = Result;
			expression.Then.Accept(this);
			Expression then = Result;
			expression.Else.Accept(this);
			Expression @else = Result;
			// Expression.Condition needs both branches to have one type: an int and a float branch
			// become float, and other mismatches throw there.
			Promote(ref then, ref @else);
			Result = Expression.Condition(condition, then, @else);
		}

		public override void Visit(Identifier expression)
		{
			Result = Resolve(expression.Name) ?? throw new EvaluationException("Unknown name '" + expression.Name + "'");
		}

		public override void Visit(MemberAccess expression)
		{
			// Type.Member names an enum value when Type is no variable or context member.
			Type enumType = expression.Target is Identifier identifier && Resolve(identifier.Name) == null ? FindEnum(identifier.Name) : null;
			if (enumType != null)
			{
				// Example: Color.Red, with no variable or member named Color, yields the constant
				// Color.Red; Enum.Parse is case-sensitive and throws when Red is not a name of the
				// enum.
				Result = Expression.Constant(Enum.Parse(enumType, expression.Name), enumType);
				return;
			}
			// An identifier target that is neither resolvable nor an enum throws its unknown-name
			// error in this visit.
			expression.Target.Accept(this);
			MemberInfo member = FindMember(Result.Type, expression.Name) ?? throw new EvaluationException("'" + Result.Type.Name + "' has no property or field '" + expression.Name + "'");
			Result = Expression.MakeMemberAccess(Result, member);
		}

		public override void Visit(Function expression)
		{
			var arguments = new List<Expression>();
			foreach (LogicalExpression argument in expression.Arguments)
			{
				argument.Accept(this);
				arguments.Add(Result);
			}
			MethodInfo[] methods = context.Type.GetMethods().Where(m => m.Name == expression.Name).ToArray();
			if (methods.Length == 0)
			{
				throw new MissingMethodException("Unknown function '" + expression.Name + "'");
			}
			// The lowest score wins, and OrderBy keeps GetMethods order among ties. Example:
			// Max(1, 2) scores 0 against Max(int, int) and 4 against Max(float, float).
			ExtendedMethodInfo best = methods.Select(m => Prepare(m, arguments)).Where(m => m != null).OrderBy(m => m.Score).FirstOrDefault();
			if (best == null)
			{
				throw new MissingMethodException("No overload of '" + expression.Name + "' takes (" + string.Join(", ", arguments.Select(a => a.Type.Name)) + ")");
			}
			Result = Expression.Call(context, best.BaseMethodInfo, best.PreparedArguments);
		}

		public override void Visit(ScriptableObjectReference expression)
		{
			if (!ExpressionsManager.Settings.KnownScriptableObjectsDictionnary.TryGetValue(expression.Name, out ScriptableObject scriptableObject))
			{
				throw new EvaluationException("Unknown ScriptableObject '" + expression.Name + "'");
			}
			// Typed as the object's runtime class, so a following member access can reach that
			// class's fields; the object itself is embedded in the formula.
			Result = Expression.Constant(scriptableObject, scriptableObject.GetType());
		}

		/// <summary>
		/// An additional variable, read from params when the formula runs, else a property or
		/// field of the context, else null.
		/// </summary>
		private Expression Resolve(string name)
		{
			// Checked first, so an additional variable shadows a context property or field of the
			// same name.
			if (additionalVariables != null && additionalVariables.TryGetValue(name, out IAdditionalVariableInfo variable))
			{
				// The name must be in params when the formula runs; the conversion target comes
				// from the info known when the formula is built.
				Expression info = Expression.Property(parameters, "Item", Expression.Constant(name));
				return Expression.Convert(Expression.Call(info, typeof(IAdditionalVariableInfo).GetMethod(nameof(IAdditionalVariableInfo.GetVariableValue))), variable.GetVariableType());
			}
			MemberInfo member = FindMember(context.Type, name);
			return member == null ? null : Expression.MakeMemberAccess(context, member);
		}

		/// <summary>
		/// Searches the type, then its base classes, then its interfaces, so a property hidden with
		/// new resolves to the most derived one.
		/// </summary>
		private static MemberInfo FindMember(Type type, string name)
		{
			var types = new List<Type>();
			for (Type t = type; t != null; t = t.BaseType)
			{
				types.Add(t);
			}
			// An interface has no BaseType, so members of its parent interfaces are reached only
			// here.
			types.AddRange(type.GetInterfaces());
			return types.Select(t => t.GetMember(name, MemberTypes.Field | MemberTypes.Property, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).FirstOrDefault()).FirstOrDefault(m => m != null);
		}

		private static Type FindEnum(string name)
		{
			// GetExportedTypes throws on dynamic assemblies; the first public enum with that
			// simple name, in assembly order, wins, whatever its namespace.
			return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetExportedTypes()).FirstOrDefault(t => t.IsEnum && t.Name == name);
		}

		/// <summary>
		/// Converts the arguments to the method's parameters, filling a params array from the
		/// trailing ones. Each widening adds to the score; null when they do not fit.
		/// </summary>
		private static ExtendedMethodInfo Prepare(MethodInfo method, List<Expression> arguments)
		{
			ParameterInfo[] parameters = method.GetParameters();
			bool hasParams = parameters.Length > 0 && parameters[parameters.Length - 1].IsDefined(typeof(ParamArrayAttribute), false);
			int fixedCount = hasParams ? parameters.Length - 1 : parameters.Length;
			// Example: F(int a, params int[] rest) has fixedCount 1 and takes one or more
			// arguments, with zero trailing ones giving an empty array; G(int a, int b) takes
			// exactly two.
			if (arguments.Count < fixedCount || (!hasParams && arguments.Count > fixedCount))
			{
				return null;
			}
			int score = 0;
			var prepared = new Expression[parameters.Length];
			for (int i = 0; i < fixedCount; i++)
			{
				prepared[i] = ConvertArgument(arguments[i], parameters[i].ParameterType, ref score);
				if (prepared[i] == null)
				{
					return null;
				}
			}
			if (hasParams)
			{
				Type elementType = parameters[fixedCount].ParameterType.GetElementType();
				var items = new List<Expression>();
				for (int i = fixedCount; i < arguments.Count; i++)
				{
					items.Add(ConvertArgument(arguments[i], elementType, ref score));
					if (items[items.Count - 1] == null)
					{
						return null;
					}
				}
				prepared[fixedCount] = Expression.NewArrayInit(elementType, items);
				// Filling a params array costs one, so an exact fixed overload wins.
				score++;
			}
			return new ExtendedMethodInfo { BaseMethodInfo = method, PreparedArguments = prepared, Score = score };
		}

		private static Expression ConvertArgument(Expression argument, Type type, ref int score)
		{
			if (argument.Type == type)
			{
				return argument;
			}
			// IsAssignableFrom ignores implicit numeric conversions, so widening is ranked by
			// distance in the table: int to long costs 1, int to double 3, float to double 1.
			int from = Array.IndexOf(NumericTypes, argument.Type);
			int to = Array.IndexOf(NumericTypes, type);
			if (from >= 0 && to > from)
			{
				score += to - from;
			}
			else if (type.IsAssignableFrom(argument.Type))
			{
				// Reference conversions and boxing, such as int to object, cost 1; narrowing, such
				// as double to int, falls through and rejects the overload.
				score++;
			}
			else
			{
				return null;
			}
			return Expression.Convert(argument, type);
		}

		/// <summary>
		/// Widens the narrower of two numeric operands to the other's type.
		/// </summary>
		private static void Promote(ref Expression left, ref Expression right)
		{
			int l = Array.IndexOf(NumericTypes, left.Type);
			int r = Array.IndexOf(NumericTypes, right.Type);
			if (l < 0 || r < 0 || l == r)
			{
				return;
			}
			// Example: long and double give indices 1 and 3, so the long side is converted to
			// double.
			if (l < r)
			{
				left = Expression.Convert(left, right.Type);
			}
			else
			{
				right = Expression.Convert(right, left.Type);
			}
		}
	}
}
