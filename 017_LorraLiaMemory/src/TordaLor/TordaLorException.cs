using System;

namespace TordaLor;

/// <summary>
/// Failure of a memory operation (a read or write that did not go through, an address out of range, a
/// malformed pattern). Only this part throws it; it belongs with the TordaLor core and is internal here
/// so it cannot clash with a core one.
/// </summary>
internal sealed class TordaLorException : Exception
{
    public TordaLorException(string message) : base(message)
    {
    }
}
