/*
 * Holds four values of caller-chosen types as an immutable group compared by content rather than
 * by reference. Equals, GetHashCode and ToString each walk the four fields in the same order.
 * Equality and hashing stay consistent, so instances work as set or dictionary keys.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class FileLockSettings<TName, TFile, TThreshold, TLockingModel>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TName name;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TFile file;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TThreshold threshold;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TLockingModel lockingModel;

    public TName Name => name;

    public TFile File => file;

    public TThreshold Threshold => threshold;

    public TLockingModel LockingModel => lockingModel;

    [DebuggerHidden]
    public FileLockSettings(TName name, TFile file, TThreshold threshold, TLockingModel lockingModel)
    {
        this.name = name;
        this.file = file;
        this.threshold = threshold;
        this.lockingModel = lockingModel;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        var other = obj as FileLockSettings<TName, TFile, TThreshold, TLockingModel>;
        // A call with the same instance returns here at once; a null or differently typed obj
        // makes other null and falls through to the false result below.
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return other != null &&
               EqualityComparer<TName>.Default.Equals(name, other.name) &&
               EqualityComparer<TFile>.Default.Equals(file, other.file) &&
               EqualityComparer<TThreshold>.Default.Equals(threshold, other.threshold) &&
               EqualityComparer<TLockingModel>.Default.Equals(lockingModel, other.lockingModel);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The seed is a fixed product, and each field's hash is added after the total is
        // multiplied; for example, a null name adds 0, since the default comparer hashes null as
        // zero.
        var hash = unchecked(904936100 * -1521134295);
        hash = unchecked(hash + EqualityComparer<TName>.Default.GetHashCode(name));
        hash = unchecked(hash * -1521134295 + EqualityComparer<TFile>.Default.GetHashCode(file));
        hash = unchecked(hash * -1521134295 + EqualityComparer<TThreshold>.Default.GetHashCode(threshold));
        return unchecked(hash * -1521134295 + EqualityComparer<TLockingModel>.Default.GetHashCode(lockingModel));
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // The format text comes from StringResolver by id and may only use placeholders 0 to 3, or
        // string.Format throws FormatException.
        var format = StringResolver.GetString(7517);
        var values = new object[]
        {
            name?.ToString(),
            file?.ToString(),
            threshold?.ToString(),
            lockingModel?.ToString()
        };
        return string.Format(null, format, values);
    }
}
