/*
 * Exception for expression failures, carrying a message and optionally the underlying cause.
 */
using System;

namespace ExpressionEngine.Internal
{
	[Serializable]
	public class EvaluationException : Exception
	{

		public EvaluationException(string message) : base(message)
		{
			
		}
		
		public EvaluationException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
