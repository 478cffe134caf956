/*
 * Records a full-name value together with an exists value as an immutable pair. Equals,
 * GetHashCode and ToString are all based on both fields, so a lookup keyed on one of these pairs
 * matches only when both the name and the exists value agree.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class FileExistence<TFullName, TExists>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TFullName fullNameValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TExists existsValue;

    [DebuggerHidden]
    public FileExistence(TFullName fullName, TExists exists)
    {
        fullNameValue = fullName;
        existsValue = exists;
    }
    public TFullName FullName
    {
        get
        {
            return fullNameValue;
        }
    }
    public TExists Exists
    {
        get
        {
            return existsValue;
        }
    }
    [DebuggerHidden]
    public override bool Equals(object? other)
    {
        FileExistence<TFullName, TExists>? existence = other as FileExistence<TFullName, TExists>;
        // A matching name with a different exists value gives false, since both comparisons must
        // succeed.
        return (this == existence) || (existence != null && EqualityComparer<TFullName>.Default.Equals(this.fullNameValue, existence.fullNameValue) && EqualityComparer<TExists>.Default.Equals(this.existsValue, existence.existsValue));
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        return (unchecked(832979390 * -1521134295) + EqualityComparer<TFullName>.Default.GetHashCode(this.fullNameValue)) * -1521134295 + EqualityComparer<TExists>.Default.GetHashCode(this.existsValue);
    }
    [DebuggerHidden]
    public override string ToString()
    {
        // The format string comes from StringTable by a fixed key and receives the full name at
        // index 0 and the exists value at index 1.
        string a = StringTable.GetString(12476);
        object[] array = new object[2];
        TFullName obj = this.fullNameValue;
        array[0] = ((obj != null) ? obj.ToString() : null);
        TExists obj2 = this.existsValue;
        array[1] = ((obj2 != null) ? obj2.ToString() : null);
        return string.Format(null, a, array);
    }
}
