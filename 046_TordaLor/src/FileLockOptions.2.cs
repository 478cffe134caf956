/*
 * Bundles four generic values as an immutable record whose equality and hash compare every
 * component through its type's default comparer. The text form comes from a numbered StringLookup
 * format string.
 */
using System.Collections.Generic;

internal sealed class FileLockOptions<TName, TFile, TThreshold, TLockingModel>
{
    public FileLockOptions(TName name, TFile file, TThreshold threshold, TLockingModel lockingModel)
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
        // Reference equality short-circuits first, and a null or differently typed argument
        // returns false.
        return this == obj || obj is FileLockOptions<TName, TFile, TThreshold, TLockingModel> other && EqualityComparer<TName>.Default.Equals(Name, other.Name) && EqualityComparer<TFile>.Default.Equals(File, other.File) && EqualityComparer<TThreshold>.Default.Equals(Threshold, other.Threshold) && EqualityComparer<TLockingModel>.Default.Equals(LockingModel, other.LockingModel);
    }

    public override int GetHashCode()
    {
        // Each component hash is added and then multiplied by the same negative constant, so
        // position affects the result.
        return (((unchecked(904936100 * -1521134295) + EqualityComparer<TName>.Default.GetHashCode(Name)) * -1521134295 + EqualityComparer<TFile>.Default.GetHashCode(File)) * -1521134295 + EqualityComparer<TThreshold>.Default.GetHashCode(Threshold)) * -1521134295 + EqualityComparer<TLockingModel>.Default.GetHashCode(LockingModel);
    }

    public override string ToString()
    {
        // Null components appear as empty text.
        return string.Format(null, StringLookup.GetText(24932), Name?.ToString(), File?.ToString(), Threshold?.ToString(), LockingModel?.ToString());
    }
}
