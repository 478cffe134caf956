/// <summary>
/// Immutable set of file logging options, with value equality over all four members.
/// </summary>
internal sealed class FileLogOptions<TName, TFile, TThreshold, TLockingModel>
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TName ___Name;
    
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TFile ___File;
    
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TThreshold ___Threshold;
    
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TLockingModel ___LockingModel;

    /// <summary>
    /// Gets a value indicating the sink name.
    /// </summary>
    public TName Name => this.___Name;

    /// <summary>
    /// Gets a value indicating the output file.
    /// </summary>
    public TFile File => this.___File;

    /// <summary>
    /// Gets a value indicating the threshold.
    /// </summary>
    public TThreshold Threshold => this.___Threshold;

    /// <summary>
    /// Gets a value indicating the locking model.
    /// </summary>
    public TLockingModel LockingModel => this.___LockingModel;

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="Name">The sink name.</param>
    /// <param name="File">The output file.</param>
    /// <param name="Threshold">The threshold.</param>
    /// <param name="LockingModel">The locking model.</param>
    [global::System.Diagnostics.DebuggerHidden]
    public FileLogOptions(TName Name, TFile File, TThreshold Threshold, TLockingModel LockingModel)
    {
        // Values are stored unchecked. Equality and hashing treat null members the same way as any
        // other value.
        this.___Name = Name;
        this.___File = File;
        this.___Threshold = Threshold;
        this.___LockingModel = LockingModel;
    }

    /// <summary>
    /// Checks that two instances are equal
    /// </summary>
    /// <param name="obj">Another instance to compare to.</param>
    /// <returns>True if both instances are equal; false otherwise.</returns>
    [global::System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        // Objects that are not this exact closed generic type, and null, make the cast fail, so
        // Equals returns false for them.
        var other = obj as FileLogOptions<TName, TFile, TThreshold, TLockingModel>;
        // Reference identity short-circuits. After that, each member must match under
        // EqualityComparer<T>.Default, and two null members match.
        if (!(this == other || other != null && global::System.Collections.Generic.EqualityComparer<TName>.Default.Equals(this.___Name, other.___Name)
                && global::System.Collections.Generic.EqualityComparer<TFile>.Default.Equals(this.___File, other.___File)
                && global::System.Collections.Generic.EqualityComparer<TThreshold>.Default.Equals(this.___Threshold, other.___Threshold)
                && global::System.Collections.Generic.EqualityComparer<TLockingModel>.Default.Equals(this.___LockingModel, other.___LockingModel)))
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
        unchecked
        {
            // Type-specific seed. Each member is folded in order as hash * -1521134295 +
            // memberHash, with overflow wrapping inside unchecked.
            int hash = 904936100;
            hash = hash * -1521134295 + global::System.Collections.Generic.EqualityComparer<TName>.Default.GetHashCode(this.___Name);
            hash = hash * -1521134295 + global::System.Collections.Generic.EqualityComparer<TFile>.Default.GetHashCode(this.___File);
            hash = hash * -1521134295 + global::System.Collections.Generic.EqualityComparer<TThreshold>.Default.GetHashCode(this.___Threshold);
            hash = hash * -1521134295 + global::System.Collections.Generic.EqualityComparer<TLockingModel>.Default.GetHashCode(this.___LockingModel);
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
        // The resource format is filled with the four members in declaration order, and null
        // members appear as nothing.
        return string.Format(null, StringResources.GetString(35322), this.___Name?.ToString(), this.___File?.ToString(), this.___Threshold?.ToString(), this.___LockingModel?.ToString());
    }
}
