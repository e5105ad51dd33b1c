using System;

namespace ExpressionEngine
{
    /// <summary>
    /// Use this attribute to provide documentation for an member in an <see cref="ExpressionContextBase"/> derived class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property|AttributeTargets.Method)]
    public class ShowInExpressionDocumentationAttribute : Attribute
    {

        /// <summary>
        /// The constructor always overwrites the field initializers. showInDocumentation false
        /// hides the member, and mathFunctions is stored alongside the comment text.
        /// </summary>
        public string comments;
        public bool mathFunctions;
        public bool showInDocumentation = true;
        public ShowInExpressionDocumentationAttribute(string comments = null, bool mathFunctions = false, bool showInDocumentation = true, bool reactToActiveChange = false, bool showError = false)
        {
            this.comments = comments;
            this.mathFunctions = mathFunctions;
            this.showInDocumentation = showInDocumentation;
        }
    }
}
