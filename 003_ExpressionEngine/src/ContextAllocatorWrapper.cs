namespace ExpressionEngine
{
    /// <summary>
    /// A helper class that implements <see cref="IContextAllocator{TContext}"/> and wraps a <see cref="ContextAllocator{TContext}"/> delegate.
    /// </summary>
    /// <typeparam name="TContext">The type of the expression context.</typeparam>
    internal class ContextAllocatorWrapper<TContext> : IContextAllocator<TContext>
    {
        /// <summary>
        /// Each SetLambda replaces this delegate, so Allocate invokes whichever delegate was set
        /// last. Calling Allocate before any SetLambda throws NullReferenceException.
        /// </summary>
        private ContextAllocator<TContext> allocator;

        public void SetLambda(ContextAllocator<TContext> allocator)
        {
            this.allocator = allocator;
        }

        public TContext Allocate()
        {
            return allocator();
        }
    }
}
