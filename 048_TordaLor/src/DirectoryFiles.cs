/*
 * Bundles a source directory value with a files value, each of any type, as an immutable record
 * whose equality, hash and text all come from the two fields. EqualityComparer<T>.Default uses the
 * type's own Equals. For a collection type that does not override Equals, such as List<T>, two
 * records therefore match only when they hold the same collection object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class DirectoryFiles<TSourceDirectory, TFiles>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TSourceDirectory sourceDirectoryValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TFiles filesValue;

    [DebuggerHidden]
    public DirectoryFiles(TSourceDirectory sourceDirectory, TFiles files)
    {
        sourceDirectoryValue = sourceDirectory;
        filesValue = files;
    }
    public TSourceDirectory sourceDirectory
    {
        get
        {
            return sourceDirectoryValue;
        }
    }
    public TFiles files
    {
        get
        {
            return filesValue;
        }
    }
    [DebuggerHidden]
    public override bool Equals(object? other)
    {
        DirectoryFiles<TSourceDirectory, TFiles>? directoryFiles = other as DirectoryFiles<TSourceDirectory, TFiles>;
        return (this == directoryFiles) || (directoryFiles != null && EqualityComparer<TSourceDirectory>.Default.Equals(this.sourceDirectoryValue, directoryFiles.sourceDirectoryValue) && EqualityComparer<TFiles>.Default.Equals(this.filesValue, directoryFiles.filesValue));
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The hash is ((seed*K) + h(sourceDirectory))*K + h(files), with K = -1521134295. Equal
        // records get equal hashes because both terms come from the same comparers that Equals
        // uses.
        return (unchecked(1273518865 * -1521134295) + EqualityComparer<TSourceDirectory>.Default.GetHashCode(this.sourceDirectoryValue)) * -1521134295 + EqualityComparer<TFiles>.Default.GetHashCode(this.filesValue);
    }
    [DebuggerHidden]
    public override string ToString()
    {
        string a = StringTable.GetString(13182);
        object[] array = new object[2];
        TSourceDirectory obj = this.sourceDirectoryValue;
        array[0] = ((obj != null) ? obj.ToString() : null);
        TFiles obj2 = this.filesValue;
        array[1] = ((obj2 != null) ? obj2.ToString() : null);
        return string.Format(null, a, array);
    }
}
