namespace LorraLia.Repl.Scaffolding;

/// <summary>
/// A flag that can be raised once; only the first caller of Set wins, also under concurrent calls.
/// </summary>
internal sealed class AtomicFlag
{
    private int value;

    /// <summary>
    /// Raises the flag; true only for the caller that raised it.
    /// </summary>
    public bool Set()
    {
        return Interlocked.Exchange(ref value, 1) == 0;
    }
}
