/*
 * Holds four separator values of caller-chosen types, set once by the constructor, and gives them
 * value equality, hashing and a readable string. Equals and GetHashCode read the same four
 * properties through EqualityComparer<T>.Default, so equal instances hash alike and work as set
 * members or dictionary keys.
 */
using System;
using System.Collections.Generic;

internal sealed class PathSeparators<T1, T2, T3, T4>
{
    public PathSeparators(T1 pathSeparator, T2 directorySeparatorChar, T3 altDirectorySeparatorChar, T4 volumeSeparatorChar)
    {
        PathSeparator = pathSeparator;
        DirectorySeparatorChar = directorySeparatorChar;
        AltDirectorySeparatorChar = altDirectorySeparatorChar;
        VolumeSeparatorChar = volumeSeparatorChar;
    }

    public T1 PathSeparator { get; }

    public T2 DirectorySeparatorChar { get; }

    public T3 AltDirectorySeparatorChar { get; }

    public T4 VolumeSeparatorChar { get; }

    public override bool Equals(object? obj)
    {
        // The "as" cast gives null for null or a different type, and the null check in the return
        // rejects both; the reference check first returns true at once for the same instance.
        var other = obj as PathSeparators<T1, T2, T3, T4>;
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return other != null
               && EqualityComparer<T1>.Default.Equals(PathSeparator, other.PathSeparator)
               && EqualityComparer<T2>.Default.Equals(DirectorySeparatorChar, other.DirectorySeparatorChar)
               && EqualityComparer<T3>.Default.Equals(AltDirectorySeparatorChar, other.AltDirectorySeparatorChar)
               && EqualityComparer<T4>.Default.Equals(VolumeSeparatorChar, other.VolumeSeparatorChar);
    }

    public override int GetHashCode()
    {
        // A different seed from the sibling holders keeps otherwise identical values from starting
        // at the same hash; each property is folded in by multiply-then-add, with wrapping
        // overflow.
        int hashCode = 2117664888;
        hashCode = hashCode * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(PathSeparator);
        hashCode = hashCode * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(DirectorySeparatorChar);
        hashCode = hashCode * -1521134295 + EqualityComparer<T3>.Default.GetHashCode(AltDirectorySeparatorChar);
        hashCode = hashCode * -1521134295 + EqualityComparer<T4>.Default.GetHashCode(VolumeSeparatorChar);
        return hashCode;
    }

    public override string ToString()
    {
        // Produces text such as "PathSeparators { PathSeparator = ;, DirectorySeparatorChar = \,
        // ... }"; null values print as empty text.
        return $"{nameof(PathSeparators<T1, T2, T3, T4>)} {{ {nameof(PathSeparator)} = {PathSeparator}, {nameof(DirectorySeparatorChar)} = {DirectorySeparatorChar}, {nameof(AltDirectorySeparatorChar)} = {AltDirectorySeparatorChar}, {nameof(VolumeSeparatorChar)} = {VolumeSeparatorChar} }}";
    }
}
