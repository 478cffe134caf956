/*
 * Holds a name, file, threshold and locking model as one immutable value whose equality, hash code
 * and text all come from those four fields. The constructor sets the fields once and they are only
 * read afterwards, so two instances built from equal parts compare equal and hash alike.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class FileLockPolicy<TName, TFile, TThreshold, TLockingModel>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TName name;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TFile file;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TThreshold threshold;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TLockingModel lockingModel;

    [DebuggerHidden]
    public FileLockPolicy(TName name, TFile file, TThreshold threshold, TLockingModel lockingModel)
    {
        this.name = name;
        this.file = file;
        this.threshold = threshold;
        this.lockingModel = lockingModel;
    }

    public TName Name => name;
    public TFile File => file;
    public TThreshold Threshold => threshold;
    public TLockingModel LockingModel => lockingModel;

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // A null argument or an object of another type becomes null here, so the reference check
        // below fails and the null test returns false.
        var other = obj as FileLockPolicy<TName, TFile, TThreshold, TLockingModel>;
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Each field uses its type's default comparer, which treats two nulls as equal; the != is
        // a reference test because the class defines no operators.
        return other != null
               && EqualityComparer<TName>.Default.Equals(name, other.name)
               && EqualityComparer<TFile>.Default.Equals(file, other.file)
               && EqualityComparer<TThreshold>.Default.Equals(threshold, other.threshold)
               && EqualityComparer<TLockingModel>.Default.Equals(lockingModel, other.lockingModel);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Unchecked lets the multiply-and-add chain wrap on overflow instead of throwing; each
        // step folds in one more field, and a null field adds zero through the default comparer.
        unchecked
        {
            var hash = 904936100 * -1521134295 + EqualityComparer<TName>.Default.GetHashCode(name);
            hash = hash * -1521134295 + EqualityComparer<TFile>.Default.GetHashCode(file);
            hash = hash * -1521134295 + EqualityComparer<TThreshold>.Default.GetHashCode(threshold);
            return hash * -1521134295 + EqualityComparer<TLockingModel>.Default.GetHashCode(lockingModel);
        }
    }

    [DebuggerHidden]
    public override string ToString()
    {
        var format = ResourceStrings.GetString(30132);
        // Null fields are passed on as null arguments, which string.Format renders as empty text
        // rather than failing.
        var args = new object[]
        {
            name?.ToString(),
            file?.ToString(),
            threshold?.ToString(),
            lockingModel?.ToString()
        };
        // A null provider makes string.Format use the current culture.
        return string.Format(null, format, args);
    }
}
