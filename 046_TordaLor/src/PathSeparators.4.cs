/*
 * Packages four separator values of arbitrary types into an immutable object whose equality, hash
 * and text all derive from those four fields in declaration order. With no setters and readonly
 * fields, an instance keeps its hash once built, so it can key a dictionary.
 */
using System.Diagnostics;

internal sealed class PathSeparators<TPathSeparator, TDirectorySeparatorChar, TAltDirectorySeparatorChar, TVolumeSeparatorChar> {
	/// <summary>
	/// Hidden from the debugger so each value appears once, through its property.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly TPathSeparator _pathSeparator;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TDirectorySeparatorChar _directorySeparatorChar;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TAltDirectorySeparatorChar _altDirectorySeparatorChar;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TVolumeSeparatorChar _volumeSeparatorChar;

    public TPathSeparator PathSeparator
    {
	    get
	    {
		    return _pathSeparator;
	    }
    }

    public TDirectorySeparatorChar DirectorySeparatorChar
    {
	    get
	    {
		    return _directorySeparatorChar;
	    }
    }

    public TAltDirectorySeparatorChar AltDirectorySeparatorChar
    {
	    get
	    {
		    return _altDirectorySeparatorChar;
	    }
    }

    public TVolumeSeparatorChar VolumeSeparatorChar
    {
	    get
	    {
		    return _volumeSeparatorChar;
	    }
    }

    /// <summary>
    /// Arguments are stored unchecked; nulls are allowed and are handled later by the default
    /// comparers and by ToString.
    /// </summary>
    [DebuggerHidden]
    public PathSeparators(TPathSeparator pathSeparator, TDirectorySeparatorChar directorySeparatorChar, TAltDirectorySeparatorChar altDirectorySeparatorChar, TVolumeSeparatorChar volumeSeparatorChar)
    {
	    _pathSeparator = pathSeparator;
	    _directorySeparatorChar = directorySeparatorChar;
	    _altDirectorySeparatorChar = altDirectorySeparatorChar;
	    _volumeSeparatorChar = volumeSeparatorChar;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
	PathSeparators<TPathSeparator, TDirectorySeparatorChar, TAltDirectorySeparatorChar, TVolumeSeparatorChar> other = obj as PathSeparators<TPathSeparator, TDirectorySeparatorChar, TAltDirectorySeparatorChar, TVolumeSeparatorChar>;
	// Reference comparison, since the class defines no equality operators; identical references
	// skip the field checks.
	if (this != other)
	{
		if (null != other)
		{
			// Example: separators ';' '\' '/' ':' compared against ';' '\' '\' ':' pass the first
			// two checks, fail the third and return false without examining the volume separator.
			if (System.Collections.Generic.EqualityComparer<TPathSeparator>.Default.Equals(_pathSeparator, other._pathSeparator))
			{
				if (System.Collections.Generic.EqualityComparer<TDirectorySeparatorChar>.Default.Equals(_directorySeparatorChar, other._directorySeparatorChar))
				{
					if (System.Collections.Generic.EqualityComparer<TAltDirectorySeparatorChar>.Default.Equals(_altDirectorySeparatorChar, other._altDirectorySeparatorChar))
					{
						return System.Collections.Generic.EqualityComparer<TVolumeSeparatorChar>.Default.Equals(_volumeSeparatorChar, other._volumeSeparatorChar);
					}
					return false;
				}
				return false;
			}
			return false;
		}
		return false;
	}
	return true;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Each field's hash is folded in by multiplying the running total by the fixed multiplier
        // and adding it. Two instances that are equal under Equals produce the same value because
        // both use the same default comparers.
        return (((unchecked(2117664888 * -1521134295) + System.Collections.Generic.EqualityComparer<TPathSeparator>.Default.GetHashCode(_pathSeparator)) * -1521134295 + System.Collections.Generic.EqualityComparer<TDirectorySeparatorChar>.Default.GetHashCode(_directorySeparatorChar)) * -1521134295 + System.Collections.Generic.EqualityComparer<TAltDirectorySeparatorChar>.Default.GetHashCode(_altDirectorySeparatorChar)) * -1521134295 + System.Collections.Generic.EqualityComparer<TVolumeSeparatorChar>.Default.GetHashCode(_volumeSeparatorChar);
    }

    [DebuggerHidden]
    public override string ToString()
    {
	// Values become strings, or null, in field order and fill the StringTable template; the null
	// provider selects current-culture formatting.
	return string.Format(null, StringTable.Lookup(15948), new object[4]
	{
		(_pathSeparator != null) ? _pathSeparator.ToString() : null,
		(_directorySeparatorChar != null) ? _directorySeparatorChar.ToString() : null,
		(_altDirectorySeparatorChar != null) ? _altDirectorySeparatorChar.ToString() : null,
		(_volumeSeparatorChar != null) ? _volumeSeparatorChar.ToString() : null
	});
    }
}
