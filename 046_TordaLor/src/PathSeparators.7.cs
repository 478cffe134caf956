/*
 * Stores four generic values as an immutable record with component-wise value equality and a
 * matching hash. Because Equals and GetHashCode use the same components, equal instances collide
 * in hashed collections as required. ToString fills a StringLookup format string with the four
 * values.
 */
using System.Collections.Generic;

internal sealed class PathSeparators<TPathSeparator, TDirectorySeparatorChar, TAltDirectorySeparatorChar, TVolumeSeparatorChar>
{
    public PathSeparators(TPathSeparator pathSeparator, TDirectorySeparatorChar directorySeparatorChar, TAltDirectorySeparatorChar altDirectorySeparatorChar, TVolumeSeparatorChar volumeSeparatorChar)
    {
        PathSeparator = pathSeparator;
        DirectorySeparatorChar = directorySeparatorChar;
        AltDirectorySeparatorChar = altDirectorySeparatorChar;
        VolumeSeparatorChar = volumeSeparatorChar;
    }

    public TPathSeparator PathSeparator { get; }
    public TDirectorySeparatorChar DirectorySeparatorChar { get; }
    public TAltDirectorySeparatorChar AltDirectorySeparatorChar { get; }
    public TVolumeSeparatorChar VolumeSeparatorChar { get; }

    public override bool Equals(object obj)
    {
        // The default comparer handles null on either side, so two instances whose corresponding
        // components are both null compare equal.
        return this == obj || obj is PathSeparators<TPathSeparator, TDirectorySeparatorChar, TAltDirectorySeparatorChar, TVolumeSeparatorChar> other && EqualityComparer<TPathSeparator>.Default.Equals(PathSeparator, other.PathSeparator) && EqualityComparer<TDirectorySeparatorChar>.Default.Equals(DirectorySeparatorChar, other.DirectorySeparatorChar) && EqualityComparer<TAltDirectorySeparatorChar>.Default.Equals(AltDirectorySeparatorChar, other.AltDirectorySeparatorChar) && EqualityComparer<TVolumeSeparatorChar>.Default.Equals(VolumeSeparatorChar, other.VolumeSeparatorChar);
    }

    public override int GetHashCode()
    {
        // With m as the multiplier and h1 to h4 as component hashes, the result is (((seed*m +
        // h1)*m + h2)*m + h3)*m + h4; default comparers hash null components as 0.
        return (((unchecked(2117664888 * -1521134295) + EqualityComparer<TPathSeparator>.Default.GetHashCode(PathSeparator)) * -1521134295 + EqualityComparer<TDirectorySeparatorChar>.Default.GetHashCode(DirectorySeparatorChar)) * -1521134295 + EqualityComparer<TAltDirectorySeparatorChar>.Default.GetHashCode(AltDirectorySeparatorChar)) * -1521134295 + EqualityComparer<TVolumeSeparatorChar>.Default.GetHashCode(VolumeSeparatorChar);
    }

    public override string ToString()
    {
        // Null-conditional calls keep a null component from throwing and render it as empty.
        return string.Format(null, StringLookup.GetText(28388), PathSeparator?.ToString(), DirectorySeparatorChar?.ToString(), AltDirectorySeparatorChar?.ToString(), VolumeSeparatorChar?.ToString());
    }
}
