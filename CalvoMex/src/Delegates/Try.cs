/*
 * Try-pattern delegate: input passed by readonly reference, result returned through out, success
 * returned as bool.
 */
namespace CalvoMex.Delegates
{
    public delegate bool Try<T, U>(in T input, out U output);
}
