namespace ExpressionEngine
{
	/// <summary>
	/// Creates the context a formula is evaluated on, only when the formula needs one.
	/// </summary>
	public interface IContextAllocator<TContext>
	{
		TContext Allocate();
	}
}
