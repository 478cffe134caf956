/// <summary>
/// Immutable holder for four values (name, file, threshold, locking model) with value semantics:
/// two instances are equal when every field matches under its type's default equality comparer, and
/// GetHashCode mixes the same four fields so equal instances hash alike. ToString renders the
/// fields through a format string fetched from ResourceStrings.
/// </summary>
internal sealed class FileLockConfig<TName, TFile, TThreshold, TLockingModel>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TName name;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TFile file;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TThreshold threshold;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TLockingModel lockingModel;
    public TName Name => name;
    public TFile File => file;
    public TThreshold Threshold => threshold;
    public TLockingModel LockingModel => lockingModel;
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        // A reference-equality match returns true at once. Otherwise the object must be this exact
        // closed generic type, and the fields are compared in declaration order, stopping at the
        // first mismatch. A null field equals a null field.
        return this == obj || (obj is FileLockConfig<TName, TFile, TThreshold, TLockingModel> other && System.Collections.Generic.EqualityComparer<TName>.Default.Equals(name, other.name) && System.Collections.Generic.EqualityComparer<TFile>.Default.Equals(file, other.file) && System.Collections.Generic.EqualityComparer<TThreshold>.Default.Equals(threshold, other.threshold) && System.Collections.Generic.EqualityComparer<TLockingModel>.Default.Equals(lockingModel, other.lockingModel));
    }
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Starts from a fixed seed times the multiplier, then for each field multiplies the
        // running value and adds that field's hash. Default comparers hash a null field as 0, so a
        // null field still adds its multiply step.
        return (((unchecked(904936100 * -1521134295) + System.Collections.Generic.EqualityComparer<TName>.Default.GetHashCode(name)) * -1521134295 + System.Collections.Generic.EqualityComparer<TFile>.Default.GetHashCode(file)) * -1521134295 + System.Collections.Generic.EqualityComparer<TThreshold>.Default.GetHashCode(threshold)) * -1521134295 + System.Collections.Generic.EqualityComparer<TLockingModel>.Default.GetHashCode(lockingModel);
    }
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        return string.Format(null, ResourceStrings.GetString(23440), new object[4]
        {
            (Name != null) ? Name.ToString() : null,
            (File != null) ? File.ToString() : null,
            (Threshold != null) ? Threshold.ToString() : null,
            (LockingModel != null) ? LockingModel.ToString() : null
        });
    }
    [System.Diagnostics.DebuggerHidden]
    public FileLockConfig(TName name, TFile file, TThreshold threshold, TLockingModel lockingModel)
    {
        this.name = name;
        this.file = file;
        this.threshold = threshold;
        this.lockingModel = lockingModel;
    }
}
