/*
 * Get-only key of four components compared by value: two keys are equal when each pair of
 * components is equal under its type's default comparer. The hash is built from the same four
 * components, so equal keys always hash alike and can serve as hash-table keys.
 */
using System.Collections.Generic;

internal sealed class CacheKey<TName, TFile, TThreshold, TLockingModel>
{
    public CacheKey(TName name, TFile file, TThreshold threshold, TLockingModel lockingModel)
    {
        Name = name;
        File = file;
        Threshold = threshold;
        LockingModel = lockingModel;
    }

    public TName Name { get; }

    public TFile File { get; }

    public TThreshold Threshold { get; }

    public TLockingModel LockingModel { get; }

    public override bool Equals(object obj)
    {
        // The as cast yields null for a null argument or any other type, so the null check below
        // makes such cases unequal.
        var other = obj as CacheKey<TName, TFile, TThreshold, TLockingModel>;
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Default comparers treat two null components as equal and call Equals otherwise.
        return other != null
               && EqualityComparer<TName>.Default.Equals(Name, other.Name)
               && EqualityComparer<TFile>.Default.Equals(File, other.File)
               && EqualityComparer<TThreshold>.Default.Equals(Threshold, other.Threshold)
               && EqualityComparer<TLockingModel>.Default.Equals(LockingModel, other.LockingModel);
    }

    public override int GetHashCode()
    {
        // Unchecked lets the repeated multiplications wrap on overflow instead of throwing in a
        // checked build.
        unchecked
        {
            // The default comparer hashes a null component to zero, so null components still
            // combine without throwing.
            var hash = 904936100 * -1521134295 + EqualityComparer<TName>.Default.GetHashCode(Name);
            hash = hash * -1521134295 + EqualityComparer<TFile>.Default.GetHashCode(File);
            hash = hash * -1521134295 + EqualityComparer<TThreshold>.Default.GetHashCode(Threshold);
            return hash * -1521134295 + EqualityComparer<TLockingModel>.Default.GetHashCode(LockingModel);
        }
    }

    public override string ToString()
    {
        // A null component yields a null argument, which string.Format renders as empty text.
        return string.Format(null, ResourceStrings.GetString(17964), new object[]
        {
            Name?.ToString(),
            File?.ToString(),
            Threshold?.ToString(),
            LockingModel?.ToString()
        });
    }
}
