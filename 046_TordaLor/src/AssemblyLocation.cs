/*
 * Holds two values of caller-chosen types as a read-only pair with value semantics. Two instances
 * are equal when both fields match under their types' default comparers. The hash mixes both field
 * hashes, so equal pairs hash alike. The text form fills a resource-held format string with the
 * two fields in order.
 */
using System;
using System.Diagnostics;

internal sealed class AssemblyLocation<TAssembly, TLocation>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TAssembly _assembly;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TLocation _location;

    /// <summary>
    ///   Gets the first item pair value.
    /// </summary>
    public TAssembly assembly => _assembly;

    /// <summary>
    ///   Gets the second item pair value.
    /// </summary>
    public TLocation Location => _location;

    [DebuggerHidden]
    public AssemblyLocation(TAssembly assembly, TLocation location)
    {
        _assembly = assembly;
        _location = location;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        if (this == obj)
        {
            return true;
        }

        // A null argument fails this pattern and returns false instead of throwing. So does a pair
        // with different type arguments.
        if (!(obj is AssemblyLocation<TAssembly, TLocation> other))
        {
            return false;
        }

        if (!System.Collections.Generic.EqualityComparer<TAssembly>.Default.Equals(_assembly, other._assembly))
        {
            return false;
        }

        if (!System.Collections.Generic.EqualityComparer<TLocation>.Default.Equals(_location, other._location))
        {
            return false;
        }

        return true;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The seed product sits inside unchecked so that its overflowing constant multiplication
        // compiles. The assembly hash is multiplied once more before the location hash is added,
        // so swapping the two values usually changes the result.
        return (unchecked((-656051355 * -1521134295) + System.Collections.Generic.EqualityComparer<TAssembly>.Default.GetHashCode(_assembly)) * -1521134295) + System.Collections.Generic.EqualityComparer<TLocation>.Default.GetHashCode(_location);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(14281), new object[2]
        {
            (_assembly == null) ? ((object)null) : _assembly.ToString(),
            (_location == null) ? ((object)null) : _location.ToString()
        });
    }
}
