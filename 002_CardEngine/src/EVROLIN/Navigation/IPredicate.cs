/*
 * A test on one value; FindPathWithPredicate uses it to accept a path's end cell.
 */
namespace EVROLIN.Navigation
{
    //--------------------------------------------------------------------------------------------------
    public interface IPredicate<T>
    {
        bool Invoke(T value);
    }
}
