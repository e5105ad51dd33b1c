/*
 * Collects ANTLR syntax errors instead of printing them. Each error's symbol, position, message
 * and exception go into Errors, which callers inspect after lexing or parsing.
 */
using System.Collections.Generic;
using System.IO;
using Antlr4.Runtime;

namespace ExpressionEngine.Internal
{
    internal class ErrorListener<T> : IAntlrErrorListener<T>
    {
	    public readonly List<SyntaxError<T>> Errors = new List<SyntaxError<T>>();
	    
	    public void SyntaxError(TextWriter output, IRecognizer recognizer, T offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
	    {
		    Errors.Add(new SyntaxError<T>(offendingSymbol, line, charPositionInLine, msg, e));
	    }
    }
}
