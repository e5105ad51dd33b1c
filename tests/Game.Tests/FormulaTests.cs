/*
 * Tests of the expression engine. Formula<T> sets the expression text directly and evaluates it
 * against a Hero made by a factory delegate, so formulas read Hero's fields, properties, methods,
 * enum flags and additional variables. Further tests cover constant folding, the empty formula,
 * ScriptableObjects named by key, settings loaded from a JSON resource, reading defaults under a
 * comma culture, and the messages Validate returns for bad formulas.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ExpressionEngine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class FormulaTests
	{
		/// <summary>
		/// The values are powers of two, so Elements can hold Fire and Air at once (2 | 4 = 6).
		/// </summary>
		public enum Element
		{
			Water = 1,
			Fire = 2,
			Air = 4
		}

		public class Stats
		{
			public int Life = 12;
		}

		/// <summary>
		/// This is the context of the formulas here, and its members are the names they can use.
		/// </summary>
		public class Hero : ExpressionContextBase, IAdditionalVariablesProvider
		{
			public int Level = 3;
			public float Multiplier { get; set; } = 1.5f;
			public Stats Stats = new Stats();
			public Element Elements = Element.Fire | Element.Air;
			/// <summary>
			/// The entries are read when a formula runs, so replacing one changes the next result.
			/// </summary>
			public Dictionary<string, IAdditionalVariableInfo> AdditionalVariables { get; } = new Dictionary<string, IAdditionalVariableInfo>();

			public int Bonus(int points)
			{
				return points * 10;
			}

			/// <summary>
			/// The two overloads return different numbers so a test can tell which one the engine
			/// chose.
			/// </summary>
			public int Pick(int value)
			{
				return 1;
			}

			public int Pick(float value)
			{
				return 2;
			}
		}

		public class Sword : ScriptableObject
		{
			public int Damage = 7;
		}

		/// <summary>
		/// The text is normally set by Unity's serializer from the asset.
		/// </summary>
		private class Formula<T> : ValueExpression<Hero, T>
		{
			public Formula(string text)
			{
				expressionString = text;
			}
		}

		/// <summary>
		/// A fresh Hero comes from the factory on each evaluation, so formulas see the default
		/// field values.
		/// </summary>
		private static T Evaluate<T>(string text)
		{
			return new Formula<T>(text).Evaluate(() => new Hero());
		}

		[Fact]
		public void FormulaReadsTheContext()
		{
			// Level * Multiplier is 3 * 1.5 = 4.5, Bonus(1) is 10, and 7 / 2 is integer division
			// giving 3, so 4.5 + 10 - 3 = 11.5.
			Assert.Equal(11.5f, Evaluate<float>("Level * Multiplier + Bonus(1) - 7 / 2"));
		}

		[Fact]
		public void OperatorsFollowCSharp()
		{
			Assert.Equal(7, Evaluate<int>("1 + 2 * 3"));
			Assert.Equal(3.5f, Evaluate<float>("7 / 2.0"));
			// The unary minus applies before %, so -3 % 2 = -1 as in C#, and -1 + 2 = 1.
			Assert.Equal(1, Evaluate<int>("-Level % 2 + 2"));
			// The words and/or and the literal False are accepted alongside && and !, and Level ==
			// 3.0 compares an int with a double.
			Assert.True(Evaluate<bool>("Level >= 3 and !(Multiplier < 1.5) && (False or Level == 3.0)"));
			// Level is 3, so the condition is false and the 2.5 branch is taken.
			Assert.Equal(2.5f, Evaluate<float>("Level != 3 ? 1 : 2.5"));
		}

		[Fact]
		public void MemberChainsAndNull()
		{
			Assert.Equal(12, Evaluate<int>("Stats.Life"));
			Assert.True(Evaluate<bool>("Stats != Null"));
		}

		[Fact]
		public void BestOverloadAndParamsArrays()
		{
			Assert.Equal(1, Evaluate<int>("Pick(Level)"));
			// Multiplier is a float, so Pick(float), which returns 2, is chosen.
			Assert.Equal(2, Evaluate<int>("Pick(Multiplier)"));
			// Steps(int, params float[]) picks the element, Steps(float, params float[]) interpolates.
			Assert.Equal(20f, Evaluate<float>("Steps(1, 10, 20, 30)"));
			// With an int first argument, element 1 of (10, 20, 30) is 20. With 0.25 spread over
			// the two segments, the position is 0.5, halfway from 10 to 20, so 15.
			Assert.Equal(15f, Evaluate<float>("Steps(0.25, 10, 20, 30)"));
		}

		[Fact]
		public void EnumValuesPassToEnumParameters()
		{
			// Elements is Fire | Air, so the Air flag is set and the Water flag is not.
			Assert.True(Evaluate<bool>("HasFlag(Elements, Element.Air) && !HasFlag(Elements, Element.Water)"));
		}

		[Fact]
		public void AdditionalVariablesAreReadWhenTheFormulaRuns()
		{
			var hero = new Hero();
			hero.AdditionalVariables["Self"] = new AdditionalVariablesHolder(typeof(Stats), new Stats { Life = 5 });
			var formula = new Formula<int>("Self.Life * 2");
			// The same formula object gives 5 * 2 = 10 here and 8 * 2 = 16 after the entry is
			// replaced.
			Assert.Equal(10, formula.Evaluate(() => hero));
			hero.AdditionalVariables["Self"] = new AdditionalVariablesHolder(typeof(Stats), new Stats { Life = 8 });
			Assert.Equal(16, formula.Evaluate(() => hero));
		}

		[Fact]
		public void ConstantFormulaRunsOnceWithoutContext()
		{
			int allocations = 0;
			var formula = new Formula<int>("(2 + 3) * 4");
			// (2 + 3) * 4 names nothing from the context, so it folds to 20 before any evaluation.
			Assert.True(formula.TryEvaluateConst(out int result));
			Assert.Equal(20, result);
			Assert.Equal(20, formula.Evaluate(() => { allocations++; return new Hero(); }));
			// The factory is never called, so a constant formula needs no context.
			Assert.Equal(0, allocations);
			// A formula that names a context member cannot be folded.
			Assert.False(new Formula<int>("Level").TryEvaluateConst(out _));
		}

		[Fact]
		public void EmptyFormulaGivesTheDefault()
		{
			var formula = new Formula<float>("");
			// An empty text validates with no message and evaluates to default(float).
			Assert.Equal("", formula.Validate(null));
			Assert.Equal(0f, formula.Evaluate(() => new Hero()));
		}

		[Fact]
		public void ScriptableObjectsAreNamedByKey()
		{
			var sword = ScriptableObject.CreateInstance<Sword>();
			sword.name = "Sword";
			// Formulas refer to the object by this key in brackets, not by its asset name.
			ExpressionsManager.Settings.KnownScriptableObjectsDictionnary["Items/Sword"] = sword;
			var formula = new Formula<int>("[Items/Sword].Damage + Level");
			// The sword's 7 plus Level 3.
			Assert.Equal(10, formula.Evaluate(() => new Hero()));
			var found = new List<ScriptableObject>();
			formula.CollectScriptableObjects(found.Add);
			// CollectScriptableObjects hands each referenced object to the callback; here the
			// sword is the only one.
			Assert.Equal(new ScriptableObject[] { sword }, found);
		}

		[Fact]
		public void SettingsSkipAnUnassignedEntry()
		{
			Directory.CreateDirectory(Path.Combine(Resources.Root, "Tests"));
			// The first entry has no ScriptableObject, so only the second one becomes a key.
			File.WriteAllText(Path.Combine(Resources.Root, "Tests", "ExpressionsSettings.json"), "{ \"knownScriptableObjects\": [ " +
				"{ \"Prefix\": \"Cards\" }, { \"Prefix\": \"Cards\", \"ScriptableObject\": \"Cards/Strike\" } ] }");
			var settings = Resources.Load<ExpressionsManagerSettings>("Tests/ExpressionsSettings");
			Assert.Equal(new[] { "Cards/Strike" }, settings.KnownScriptableObjectsDictionnary.Keys);
		}

		[Fact]
		public void DefaultValueIsReadWhateverTheCulture()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			comma.NumberFormat.NumberDecimalSeparator = ",";
			// Switching to a comma as the decimal separator shows that the default 1.5 still reads
			// back as 1.5.
			CultureInfo.CurrentCulture = comma;
			try
			{
				Assert.Equal(1.5f, new FloatExpression<Hero>(1.5f).Evaluate(() => new Hero()));
			}
			finally
			{
				// The culture is restored even when the assertion fails, so other tests run under
				// the usual culture.
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Theory]
		[InlineData("Level +", "line 1:7 mismatched input '<EOF>'")]
		[InlineData("Level * * 2", "line 1:8 unexpected input '*'")]
		[InlineData("(Level * ) + 1", "line 1:14 missing ')' at '<EOF>'")]
		[InlineData("Levl", "Unknown name 'Levl'")]
		[InlineData("Stats.Mana", "'Stats' has no property or field 'Mana'")]
		[InlineData("[Items/Shield]", "Unknown ScriptableObject 'Items/Shield'")]
		[InlineData("Heal(2)", "Unknown function 'Heal'")]
		[InlineData("Bonus(True)", "No overload of 'Bonus' takes (Boolean)")]
		[InlineData("Stats", "expression yields 'Game.Tests.FormulaTests+Stats' but 'System.Boolean' is required")]
		public void ValidateExplainsWhatIsWrong(string text, string reason)
		{
			// Contains, not Equal, because a message may carry more text around the expected part;
			// Formula<bool> makes 'Stats' fail as a type mismatch.
			Assert.Contains(reason, new Formula<bool>(text).Validate(null));
		}
	}
}
