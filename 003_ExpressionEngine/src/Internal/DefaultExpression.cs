/*
 * Data-free expression node. Accept passes the node itself to the visitor's matching Visit
 * overload.
 */
namespace ExpressionEngine.Internal
{
    public class DefaultExpression : ValueExpression
    {
	    
	    public DefaultExpression()
	    {
		    
	    }
	    
        public override void Accept(LogicalExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
