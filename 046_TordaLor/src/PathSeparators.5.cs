/*
 * Keeps four separator values of independent generic types as one immutable record. Equals checks
 * reference identity first, then compares field by field with each type's default comparer.
 * GetHashCode mixes the same four fields with a multiply-and-add chain, so any two instances that
 * compare equal hash alike. ToString formats the values through a StringTable entry, turning null
 * fields into empty text.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

internal sealed class PathSeparators<TPathSeparator, TDirectorySeparatorChar, TAltDirectorySeparatorChar, TVolumeSeparatorChar>
{
    /// <summary>
    /// Backing fields stay out of the debugger display; the matching properties show the same
    /// values.
    /// </summary>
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
    public PathSeparators(TPathSeparator pathSeparator, TDirectorySeparatorChar directorySeparatorChar, TAltDirectorySeparatorChar altDirectorySeparatorChar, TVolumeSeparatorChar volumeSeparatorChar)
    {
        this.pathSeparator = pathSeparator;
        this.directorySeparatorChar = directorySeparatorChar;
        this.altDirectorySeparatorChar = altDirectorySeparatorChar;
        this.volumeSeparatorChar = volumeSeparatorChar;
    }

    [DebuggerHidden]
    public override bool Equals([NotNullWhen(true)] object obj)
    {
        var other = obj as PathSeparators<TPathSeparator, TDirectorySeparatorChar, TAltDirectorySeparatorChar, TVolumeSeparatorChar>;
        // Reference comparison; only a distinct instance reaches the per-field checks.
        if (this != other)
        {
            // The first null or mismatching field ends the test with false.
            if (other == null || !EqualityComparer<TPathSeparator>.Default.Equals(pathSeparator, other.pathSeparator) || !EqualityComparer<TDirectorySeparatorChar>.Default.Equals(directorySeparatorChar, other.directorySeparatorChar) || !EqualityComparer<TAltDirectorySeparatorChar>.Default.Equals(altDirectorySeparatorChar, other.altDirectorySeparatorChar) || !EqualityComparer<TVolumeSeparatorChar>.Default.Equals(volumeSeparatorChar, other.volumeSeparatorChar))
            {
                return false;
            }

            return true;
        }

        return true;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Order matters: the first field's hash is multiplied three more times than the last
        // one's.
        return unchecked(((((2117664888 * -1521134295 + EqualityComparer<TPathSeparator>.Default.GetHashCode(pathSeparator)) * -1521134295 + EqualityComparer<TDirectorySeparatorChar>.Default.GetHashCode(directorySeparatorChar)) * -1521134295 + EqualityComparer<TAltDirectorySeparatorChar>.Default.GetHashCode(altDirectorySeparatorChar)) * -1521134295 + EqualityComparer<TVolumeSeparatorChar>.Default.GetHashCode(volumeSeparatorChar)));
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // Each argument is already a string or null, so the placeholders receive plain text.
        return string.Format(null, StringTable.GetString(30660), (pathSeparator != null) ? pathSeparator.ToString() : null, (directorySeparatorChar != null) ? directorySeparatorChar.ToString() : null, (altDirectorySeparatorChar != null) ? altDirectorySeparatorChar.ToString() : null, (volumeSeparatorChar != null) ? volumeSeparatorChar.ToString() : null);
    }
}
