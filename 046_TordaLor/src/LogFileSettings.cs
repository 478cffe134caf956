/*
 * Bundles four generically typed settings into an unchanging value. Equality needs every field to
 * match by its default comparer, and the hash code combines the four field hashes in declaration
 * order. The text form comes from a format string fetched from ResourceStrings by number.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

internal sealed class LogFileSettings<TName, TFile, TThreshold, TLockingModel>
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
    public LogFileSettings(TName name, TFile file, TThreshold threshold, TLockingModel lockingModel)
    {
        this.name = name;
        this.file = file;
        this.threshold = threshold;
        this.lockingModel = lockingModel;
    }

    [DebuggerHidden]
    public override bool Equals([NotNullWhen(true)] object obj)
    {
        var other = obj as LogFileSettings<TName, TFile, TThreshold, TLockingModel>;
        // Reference test: the same instance returns true; a null or wrongly typed argument leaves
        // other null and is rejected next.
        if (this != other)
        {
            if (other == null || !EqualityComparer<TName>.Default.Equals(name, other.name) || !EqualityComparer<TFile>.Default.Equals(file, other.file) || !EqualityComparer<TThreshold>.Default.Equals(threshold, other.threshold) || !EqualityComparer<TLockingModel>.Default.Equals(lockingModel, other.lockingModel))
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
        // unchecked lets the products wrap instead of throwing in a checked build; equal instances
        // always produce equal hashes.
        return unchecked(((((904936100 * -1521134295 + EqualityComparer<TName>.Default.GetHashCode(name)) * -1521134295 + EqualityComparer<TFile>.Default.GetHashCode(file)) * -1521134295 + EqualityComparer<TThreshold>.Default.GetHashCode(threshold)) * -1521134295 + EqualityComparer<TLockingModel>.Default.GetHashCode(lockingModel)));
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // Each value is turned to text before formatting, so a null field prints as nothing rather
        // than throwing.
        return string.Format(null, ResourceStrings.GetString(30832), (name != null) ? name.ToString() : null, (file != null) ? file.ToString() : null, (threshold != null) ? threshold.ToString() : null, (lockingModel != null) ? lockingModel.ToString() : null);
    }
}
