using System.Linq.Expressions;
using System.Reflection;

namespace ExpressionEngine.Internal
{
    /// <summary>
    /// A prepared method <see cref="ExtendedMethodInfo"/> with its preprocessed arguments and matching score.
    /// </summary>
    public class ExtendedMethodInfo
    {

        /// <summary>
        /// The original method info
        /// </summary>
        public MethodInfo BaseMethodInfo { get; set; }

        /// <summary>
        /// Preprocessed arguments array. Arguments have been already optionally resolved from a string or a column.
        /// </summary>
        public Expression[] PreparedArguments { get; set; }
        
        /// <summary>
        /// Method information matching score. The lower the score is the better the method info match with the expected signature and arguments
        /// </summary>
        public int Score { get; set; }
    }
}
