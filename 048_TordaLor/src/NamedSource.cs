/*
 * Couples a source name with a full name, both of caller-chosen types and set once in the
 * constructor. It defines content-based equality, hashing and text for the pair, so instances can
 * serve as set members or dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class NamedSource<TSourceName, TFullName>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TSourceName sourceNameValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TFullName fullNameValue;

    [DebuggerHidden]
    public NamedSource(TSourceName sourceName, TFullName fullName)
    {
        sourceNameValue = sourceName;
        fullNameValue = fullName;
    }
    public TSourceName SourceName
    {
        get
        {
            return sourceNameValue;
        }
    }
    public TFullName FullName
    {
        get
        {
            return fullNameValue;
        }
    }
    [DebuggerHidden]
    public override bool Equals(object? other)
    {
        NamedSource<TSourceName, TFullName>? source = other as NamedSource<TSourceName, TFullName>;
        // The as-cast matches only this exact generic instantiation, so a NamedSource with
        // different type arguments never equals this one, even if its values print the same.
        return (this == source) || (source != null && EqualityComparer<TSourceName>.Default.Equals(this.sourceNameValue, source.sourceNameValue) && EqualityComparer<TFullName>.Default.Equals(this.fullNameValue, source.fullNameValue));
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Each field hash enters in turn after a multiply by -1521134295. Two instances whose
        // sourceName and fullName values are swapped therefore usually hash differently.
        return (unchecked(849733580 * -1521134295) + EqualityComparer<TSourceName>.Default.GetHashCode(this.sourceNameValue)) * -1521134295 + EqualityComparer<TFullName>.Default.GetHashCode(this.fullNameValue);
    }
    [DebuggerHidden]
    public override string ToString()
    {
        string a = StringTable.GetString(12447);
        object[] array = new object[2];
        TSourceName obj = this.sourceNameValue;
        array[0] = ((obj != null) ? obj.ToString() : null);
        TFullName obj2 = this.fullNameValue;
        array[1] = ((obj2 != null) ? obj2.ToString() : null);
        return string.Format(null, a, array);
    }
}
