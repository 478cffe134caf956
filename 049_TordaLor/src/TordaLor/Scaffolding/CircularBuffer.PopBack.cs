namespace TordaLor.Scaffolding;

public sealed partial class CircularBuffer<T>
{
    /// <summary>
    /// Removes the item at the back (the newest) and returns it.
    /// </summary>
    public T PopBack()
    {
        var result = Back();
        items[(start + size - 1) % items.Length] = default;
        size--;
        return result;
    }
}
