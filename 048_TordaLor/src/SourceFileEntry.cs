/*
 * Pairs a source directory value with a source file value as an immutable record with
 * content-based equality, hashing and formatted text. Unlike the file, the directory is read
 * through the GetSourceDirectory method rather than a property.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class SourceFileEntry<TSourceDirectory, TSourceFile>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TSourceDirectory sourceDirectoryValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TSourceFile sourceFileValue;

    [DebuggerHidden]
    public SourceFileEntry(TSourceDirectory sourceDirectory, TSourceFile sourceFile)
    {
        sourceDirectoryValue = sourceDirectory;
        sourceFileValue = sourceFile;
    }
    /// <summary>
    /// Returns the stored directory value unchanged. Because it is a method, code that enumerates
    /// only properties will not list it.
    /// </summary>
    public TSourceDirectory GetSourceDirectory()
    {
        return sourceDirectoryValue;
    }
    public TSourceFile sourceFile
    {
        get
        {
            return sourceFileValue;
        }
    }
    [DebuggerHidden]
    public override bool Equals(object? other)
    {
        SourceFileEntry<TSourceDirectory, TSourceFile>? entry = other as SourceFileEntry<TSourceDirectory, TSourceFile>;
        return (this == entry) || (entry != null && EqualityComparer<TSourceDirectory>.Default.Equals(this.sourceDirectoryValue, entry.sourceDirectoryValue) && EqualityComparer<TSourceFile>.Default.Equals(this.sourceFileValue, entry.sourceFileValue));
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The seed constant is negative, but the same multiply-and-add fold applies: (seed*K +
        // h(directory))*K + h(file), with K = -1521134295.
        return (unchecked(-1881181592 * -1521134295) + EqualityComparer<TSourceDirectory>.Default.GetHashCode(this.sourceDirectoryValue)) * -1521134295 + EqualityComparer<TSourceFile>.Default.GetHashCode(this.sourceFileValue);
    }
    [DebuggerHidden]
    public override string ToString()
    {
        string a = StringTable.GetString(13304);
        object[] array = new object[2];
        TSourceDirectory obj = this.sourceDirectoryValue;
        array[0] = ((obj != null) ? obj.ToString() : null);
        TSourceFile obj2 = this.sourceFileValue;
        array[1] = ((obj2 != null) ? obj2.ToString() : null);
        // The directory text goes at index 0 and the file text at index 1 of the format arguments.
        return string.Format(null, a, array);
    }
}
