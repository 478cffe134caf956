/// <summary>
/// Immutable value holder for four separator values. Equality and hashing use all four fields.
/// </summary>
internal sealed class PathSeparators<TPathSeparator, TDirectorySeparatorChar, TAltDirectorySeparatorChar, TVolumeSeparatorChar>
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TPathSeparator ___PathSeparator;
    
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TDirectorySeparatorChar ___DirectorySeparatorChar;
    
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TAltDirectorySeparatorChar ___AltDirectorySeparatorChar;
    
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TVolumeSeparatorChar ___VolumeSeparatorChar;

    /// <summary>
    /// Gets a value used to separate paths.
    /// </summary>
    public TPathSeparator PathSeparator => this.___PathSeparator;

    /// <summary>
    /// Gets the character used to separate directory levels in a path string.
    /// </summary>
    public TDirectorySeparatorChar DirectorySeparatorChar => this.___DirectorySeparatorChar;

    /// <summary>
    /// Gets the alternate character used to separate directory levels in a path string.
    /// </summary>
    public TAltDirectorySeparatorChar AltDirectorySeparatorChar => this.___AltDirectorySeparatorChar;

    /// <summary>
    /// Gets the volume separator character.
    /// </summary>
    public TVolumeSeparatorChar VolumeSeparatorChar => this.___VolumeSeparatorChar;

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="PathSeparator">The value used to separate paths.</param>
    /// <param name="DirectorySeparatorChar">The character used to separate directory levels in a path string.</param>
    /// <param name="AltDirectorySeparatorChar">The alternate character used to separate directory levels in a path string.</param>
    /// <param name="VolumeSeparatorChar">The volume separator character.</param>
    [global::System.Diagnostics.DebuggerHidden]
    public PathSeparators(TPathSeparator PathSeparator, TDirectorySeparatorChar DirectorySeparatorChar, TAltDirectorySeparatorChar AltDirectorySeparatorChar, TVolumeSeparatorChar VolumeSeparatorChar)
    {
        // The arguments are stored without validation. Duplicate separators, such as the same
        // value for the main and the alternate directory separator, are kept as given and take
        // part in equality unchanged.
        this.___PathSeparator = PathSeparator;
        this.___DirectorySeparatorChar = DirectorySeparatorChar;
        this.___AltDirectorySeparatorChar = AltDirectorySeparatorChar;
        this.___VolumeSeparatorChar = VolumeSeparatorChar;
    }

    /// <summary>
    /// Checks that two instances are equal
    /// </summary>
    /// <param name="obj">Another instance to compare to.</param>
    /// <returns>True if both instances are equal; false otherwise.</returns>
    [global::System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        // A null argument or an object of any other type, including another closed generic form of
        // this class, fails the cast and compares unequal.
        var other = obj as PathSeparators<TPathSeparator, TDirectorySeparatorChar, TAltDirectorySeparatorChar, TVolumeSeparatorChar>;
        // The same reference is equal without comparing members. Otherwise the members are
        // compared in order with their default comparers, and the check stops at the first
        // mismatch.
        if (!((object)this == (object)other || other != null && global::System.Collections.Generic.EqualityComparer<TPathSeparator>.Default.Equals(this.___PathSeparator, other.___PathSeparator)
                && global::System.Collections.Generic.EqualityComparer<TDirectorySeparatorChar>.Default.Equals(this.___DirectorySeparatorChar, other.___DirectorySeparatorChar)
                && global::System.Collections.Generic.EqualityComparer<TAltDirectorySeparatorChar>.Default.Equals(this.___AltDirectorySeparatorChar, other.___AltDirectorySeparatorChar)
                && global::System.Collections.Generic.EqualityComparer<TVolumeSeparatorChar>.Default.Equals(this.___VolumeSeparatorChar, other.___VolumeSeparatorChar)))
            return false;
        return true;
    }

    /// <summary>
    /// Calculates a HashCode value for current instance.
    /// </summary>
    /// <returns>HashCode for current instance.</returns>
    [global::System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // The wrapping arithmetic is intended. Under checked builds the multiply would otherwise
        // throw an overflow exception.
        unchecked
        {
            // The seed is specific to this type. Members are folded in as hash * -1521134295 +
            // memberHash in declaration order. Equal instances must hash the same, so this list
            // has to match the members compared in Equals.
            int hash = 2117664888;
            hash = hash * -1521134295 + global::System.Collections.Generic.EqualityComparer<TPathSeparator>.Default.GetHashCode(this.___PathSeparator);
            hash = hash * -1521134295 + global::System.Collections.Generic.EqualityComparer<TDirectorySeparatorChar>.Default.GetHashCode(this.___DirectorySeparatorChar);
            hash = hash * -1521134295 + global::System.Collections.Generic.EqualityComparer<TAltDirectorySeparatorChar>.Default.GetHashCode(this.___AltDirectorySeparatorChar);
            hash = hash * -1521134295 + global::System.Collections.Generic.EqualityComparer<TVolumeSeparatorChar>.Default.GetHashCode(this.___VolumeSeparatorChar);
            return hash;
        }
    }

    /// <summary>
    /// Formats this instance as string
    /// </summary>
    /// <returns>Printable string with this instance contents.</returns>
    [global::System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        // The resource string supplies the layout, and the four members fill placeholders 0 to 3
        // in declaration order. Null members print as nothing.
        return string.Format(null, StringResources.GetString(35538), this.___PathSeparator?.ToString(), this.___DirectorySeparatorChar?.ToString(), this.___AltDirectorySeparatorChar?.ToString(), this.___VolumeSeparatorChar?.ToString());
    }
}
