using Antlr4.Runtime;
using Antlr4.Runtime.Misc;

namespace ExpressionEngine.Internal
{
	/// <summary>
	/// ANTLR's recovery, except that a run of unexpected tokens followed by an expected one is
	/// dropped as a whole with one "unexpected input" message, where ANTLR drops a single token
	/// and reports the others one by one.
	/// </summary>
	internal class AglomerationErrorStrategy : DefaultErrorStrategy
	{
		protected override IToken SingleTokenDeletion(Parser recognizer)
		{
			ITokenStream input = recognizer.TokenStream;
			IntervalSet expecting = GetExpectedTokens(recognizer);
			int next = 1;
			while (input.LA(next) != TokenConstants.EOF && !expecting.Contains(input.LA(next)))
			{
				next++;
			}
			if (next == 1 || !expecting.Contains(input.LA(next)))
			{
				return null;
			}
			IToken first = input.LT(1);
			IToken last = input.LT(next - 1);
			if (!InErrorRecoveryMode(recognizer))
			{
				BeginErrorCondition(recognizer);
				string text = first.InputStream.GetText(Interval.Of(first.StartIndex, last.StopIndex));
				recognizer.NotifyErrorListeners(first, "unexpected input '" + text + "' expecting " + expecting.ToString(recognizer.Vocabulary), null);
			}
			for (int i = 1; i < next; i++)
			{
				recognizer.Consume();
			}
			IToken matchedSymbol = recognizer.CurrentToken;
			ReportMatch(recognizer);
			return matchedSymbol;
		}
	}
}
