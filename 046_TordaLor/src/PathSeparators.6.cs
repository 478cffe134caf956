/*
 * Stores four values of caller-chosen types as an immutable value object: the constructor assigns
 * each read-only field once, the properties hand them back unchanged, and equality, hashing and
 * text output are all derived from those same fields. Because Equals and GetHashCode agree field
 * by field, two instances built from equal values are interchangeable as keys in a hash-based
 * collection.
 */
using System.Collections.Generic;

internal sealed class PathSeparators<TPathSeparator, TDirectorySeparatorChar, TAltDirectorySeparatorChar, TVolumeSeparatorChar>
{
    private readonly TPathSeparator pathSeparator;
    private readonly TDirectorySeparatorChar directorySeparatorChar;
    private readonly TAltDirectorySeparatorChar altDirectorySeparatorChar;
    private readonly TVolumeSeparatorChar volumeSeparatorChar;

    /// <summary>
    /// No argument is validated; nulls are stored and later compared, hashed and formatted like any
    /// other value.
    /// </summary>
    public PathSeparators(TPathSeparator pathSeparator, TDirectorySeparatorChar directorySeparatorChar, TAltDirectorySeparatorChar altDirectorySeparatorChar, TVolumeSeparatorChar volumeSeparatorChar)
    {
        this.pathSeparator = pathSeparator;
        this.directorySeparatorChar = directorySeparatorChar;
        this.altDirectorySeparatorChar = altDirectorySeparatorChar;
        this.volumeSeparatorChar = volumeSeparatorChar;
    }

    public TPathSeparator PathSeparator => pathSeparator;

    public TDirectorySeparatorChar DirectorySeparatorChar => directorySeparatorChar;

    public TAltDirectorySeparatorChar AltDirectorySeparatorChar => altDirectorySeparatorChar;

    public TVolumeSeparatorChar VolumeSeparatorChar => volumeSeparatorChar;

    public override bool Equals(object obj)
    {
        // The cast yields null for a null argument or any other type, so the reference check
        // succeeds only for the same instance and the null check below rejects the rest.
        var other = obj as PathSeparators<TPathSeparator, TDirectorySeparatorChar, TAltDirectorySeparatorChar, TVolumeSeparatorChar>;
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // The chain stops at the first field pair that differs, comparing in declaration order.
        return other != null
               && EqualityComparer<TPathSeparator>.Default.Equals(pathSeparator, other.pathSeparator)
               && EqualityComparer<TDirectorySeparatorChar>.Default.Equals(directorySeparatorChar, other.directorySeparatorChar)
               && EqualityComparer<TAltDirectorySeparatorChar>.Default.Equals(altDirectorySeparatorChar, other.altDirectorySeparatorChar)
               && EqualityComparer<TVolumeSeparatorChar>.Default.Equals(volumeSeparatorChar, other.volumeSeparatorChar);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Same multiply-add scheme as the other value classes here, with its own seed;
            // unchecked lets the int products wrap.
            var hash = 2117664888 * -1521134295 + EqualityComparer<TPathSeparator>.Default.GetHashCode(pathSeparator);
            hash = hash * -1521134295 + EqualityComparer<TDirectorySeparatorChar>.Default.GetHashCode(directorySeparatorChar);
            hash = hash * -1521134295 + EqualityComparer<TAltDirectorySeparatorChar>.Default.GetHashCode(altDirectorySeparatorChar);
            hash = hash * -1521134295 + EqualityComparer<TVolumeSeparatorChar>.Default.GetHashCode(volumeSeparatorChar);
            return hash;
        }
    }

    public override string ToString()
    {
        // Null fields are passed as null and printed as empty text by string.Format.
        return string.Format(
            null,
            ResourceStrings.GetString(19781),
            pathSeparator?.ToString(),
            directorySeparatorChar?.ToString(),
            altDirectorySeparatorChar?.ToString(),
            volumeSeparatorChar?.ToString());
    }
}
