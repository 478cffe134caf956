/*
 * Immutable pair of an assembly value and a location value that compares, hashes and prints by
 * content. Two separately built pairs holding equal members therefore act as one key in hash-based
 * collections.
 */
using System;
using System.Collections.Generic;

internal sealed class AssemblyLocationPair<TL, TR>
{
    public TL assembly { get; }

    public TR Location { get; }

    public AssemblyLocationPair(TL assembly, TR location)
    {
        this.assembly = assembly;
        Location = location;
    }

    public override bool Equals(object? obj)
    {
        if (this == obj)
        {
            return true;
        }

        // Members are compared with their default comparers, so null matches only null, and the
        // pattern test rejects null or any other type.
        return obj is AssemblyLocationPair<TL, TR> other
            && EqualityComparer<TL>.Default.Equals(assembly, other.assembly)
            && EqualityComparer<TR>.Default.Equals(Location, other.Location);
    }

    public override int GetHashCode()
    {
        return (unchecked(-656051355 * -1521134295) + EqualityComparer<TL>.Default.GetHashCode(assembly)) * -1521134295 + EqualityComparer<TR>.Default.GetHashCode(Location);
    }

    public override string ToString()
    {
        return string.Format(null, ResourceStrings.GetString(7835), assembly?.ToString(), Location?.ToString());
    }
}
