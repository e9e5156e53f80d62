namespace CalvoMex.Collections.FixedLength
{
    /// <summary>
    /// Indexed access to a collection with a fixed Count.
    /// </summary>
    public interface IFixed<T>
    {
        T this[int index] { get; set; }
        int Count { get; }
    }
}
