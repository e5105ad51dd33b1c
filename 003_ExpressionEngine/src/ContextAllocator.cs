/*
 * Delegate type that returns a TContext each time it is called.
 */
namespace ExpressionEngine
{
	public delegate TContext ContextAllocator<TContext>();
}
