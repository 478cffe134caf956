/*
 * Bundles four values of arbitrary types into an immutable object compared by value: fields are
 * set once in the constructor and exposed through properties, and Equals and GetHashCode both use
 * all four fields, so equal instances produce equal hashes.
 */
using System.Collections.Generic;

internal sealed class FileLockOptions<TName, TFile, TThreshold, TLockingModel>
{
    private readonly TName name;
    private readonly TFile file;
    private readonly TThreshold threshold;
    private readonly TLockingModel lockingModel;

    public FileLockOptions(TName name, TFile file, TThreshold threshold, TLockingModel lockingModel)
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

    public override bool Equals(object obj)
    {
        // Only an instance with the same type arguments survives this cast; a null or differently
        // typed argument becomes null and fails the null check below.
        var other = obj as FileLockOptions<TName, TFile, TThreshold, TLockingModel>;
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return other != null
               && EqualityComparer<TName>.Default.Equals(name, other.name)
               && EqualityComparer<TFile>.Default.Equals(file, other.file)
               && EqualityComparer<TThreshold>.Default.Equals(threshold, other.threshold)
               && EqualityComparer<TLockingModel>.Default.Equals(lockingModel, other.lockingModel);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Overflow in the multiply-add chain wraps inside unchecked, and a null field
            // contributes the default comparer's hash of zero instead of throwing.
            var hash = 904936100 * -1521134295 + EqualityComparer<TName>.Default.GetHashCode(name);
            hash = hash * -1521134295 + EqualityComparer<TFile>.Default.GetHashCode(file);
            hash = hash * -1521134295 + EqualityComparer<TThreshold>.Default.GetHashCode(threshold);
            hash = hash * -1521134295 + EqualityComparer<TLockingModel>.Default.GetHashCode(lockingModel);
            return hash;
        }
    }

    public override string ToString()
    {
        // A null provider means the current culture is used, and the resource string with this id
        // supplies the placeholders for the four values.
        return string.Format(
            null,
            ResourceStrings.GetString(17105),
            name?.ToString(),
            file?.ToString(),
            threshold?.ToString(),
            lockingModel?.ToString());
    }
}
