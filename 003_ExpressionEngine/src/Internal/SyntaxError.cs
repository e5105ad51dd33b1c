/*
 * Holds the position and message of one parser error, so they can be shown later in ANTLR's
 * console form.
 */
using Antlr4.Runtime;

namespace ExpressionEngine.Internal
{
	internal class SyntaxError<T>
	{
		private readonly int line;
		/// <summary>
		/// ANTLR counts this column from zero, while lines start at one.
		/// </summary>
		private readonly int charPositionInLine;
		private readonly string msg;

		public SyntaxError(T offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
		{
			this.line = line;
			this.charPositionInLine = charPositionInLine;
			this.msg = msg;
		}

		/// <summary>
		/// ANTLR's console form, e.g. "line 1:4 mismatched input ')' expecting ...".
		/// </summary>
		public override string ToString()
		{
			return "line " + line + ":" + charPositionInLine + " " + msg;
		}
	}
}
