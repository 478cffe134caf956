/*
 * Groups four values of caller-chosen types into a read-only object with content-based equality.
 * Equals checks every field with its type's default comparer. GetHashCode mixes the same fields in
 * the same order, so equal instances always agree. ToString renders the fields through a format
 * string taken by number from ResourceStrings.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class PathCharacters<TPathSeparator, TDirectorySeparatorChar, TAltDirectorySeparatorChar, TVolumeSeparatorChar>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TPathSeparator pathSeparator;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TDirectorySeparatorChar directorySeparatorChar;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TAltDirectorySeparatorChar altDirectorySeparatorChar;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TVolumeSeparatorChar volumeSeparatorChar;

    public TPathSeparator PathSeparator => pathSeparator;

    public TDirectorySeparatorChar DirectorySeparatorChar => directorySeparatorChar;

    public TAltDirectorySeparatorChar AltDirectorySeparatorChar => altDirectorySeparatorChar;

    public TVolumeSeparatorChar VolumeSeparatorChar => volumeSeparatorChar;

    [DebuggerHidden]
    public PathCharacters(TPathSeparator pathSeparator, TDirectorySeparatorChar directorySeparatorChar, TAltDirectorySeparatorChar altDirectorySeparatorChar, TVolumeSeparatorChar volumeSeparatorChar)
    {
        this.pathSeparator = pathSeparator;
        this.directorySeparatorChar = directorySeparatorChar;
        this.altDirectorySeparatorChar = altDirectorySeparatorChar;
        this.volumeSeparatorChar = volumeSeparatorChar;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        var other = obj as PathCharacters<TPathSeparator, TDirectorySeparatorChar, TAltDirectorySeparatorChar, TVolumeSeparatorChar>;
        // Returns early for the same instance. When obj is null or a PathCharacters with other
        // type arguments, the as cast yields null and the method returns false.
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Two separate instances built from identical arguments compare equal here even though
        // they are distinct objects.
        return other != null &&
               EqualityComparer<TPathSeparator>.Default.Equals(pathSeparator, other.pathSeparator) &&
               EqualityComparer<TDirectorySeparatorChar>.Default.Equals(directorySeparatorChar, other.directorySeparatorChar) &&
               EqualityComparer<TAltDirectorySeparatorChar>.Default.Equals(altDirectorySeparatorChar, other.altDirectorySeparatorChar) &&
               EqualityComparer<TVolumeSeparatorChar>.Default.Equals(volumeSeparatorChar, other.volumeSeparatorChar);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The combining steps run unchecked, so wrap-around on overflow is expected; unequal
        // instances may still share a hash.
        var hash = unchecked(2117664888 * -1521134295);
        hash = unchecked(hash + EqualityComparer<TPathSeparator>.Default.GetHashCode(pathSeparator));
        hash = unchecked(hash * -1521134295 + EqualityComparer<TDirectorySeparatorChar>.Default.GetHashCode(directorySeparatorChar));
        hash = unchecked(hash * -1521134295 + EqualityComparer<TAltDirectorySeparatorChar>.Default.GetHashCode(altDirectorySeparatorChar));
        return unchecked(hash * -1521134295 + EqualityComparer<TVolumeSeparatorChar>.Default.GetHashCode(volumeSeparatorChar));
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // The format may place the four values in any order or omit some, but a placeholder index
        // above 3 makes string.Format throw.
        var format = ResourceStrings.GetString(7602);
        var values = new object[]
        {
            pathSeparator?.ToString(),
            directorySeparatorChar?.ToString(),
            altDirectorySeparatorChar?.ToString(),
            volumeSeparatorChar?.ToString()
        };
        // The array is passed whole as the params argument, so its elements fill placeholders 0
        // through 3 in field order.
        return string.Format(null, format, values);
    }
}
