/*
 * Targets that carry out a method object, either returning nothing or returning a typed result.
 */
namespace CalvoMex.Methods
{
    public interface ITarget<in TMethod> where TMethod : IMethod<TMethod>
    {
        void Do(TMethod method);
    }

    public interface ITarget<in TMethod, out TResult> where TMethod : IMethod<TMethod>
    {
        TResult Do(TMethod method);
    }
}
