/*
 * Wraps a single value in an immutable object whose equality, hash and text all come from that one
 * value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Text;

internal sealed class ReasonHolder<TReason>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TReason reason;
    public TReason Reason
    {
        get
        {
            return reason;
        }
    }
    
    [System.Diagnostics.DebuggerHidden]
    public ReasonHolder(TReason reasonValue)
    {
        reason = reasonValue;
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        ReasonHolder<TReason> other = obj as ReasonHolder<TReason>;
        // Returns true for the same reference, or for a non-null ReasonHolder with the same type
        // argument whose reason the default comparer deems equal. Null or any other type gives
        // false.
        return this == other || (other != null && EqualityComparer<TReason>.Default.Equals(reason, other.reason));
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // The seed product is a constant, so two holders' hashes differ only through their reason
        // hashes.
        return unchecked(604355816 * -1521134295) + EqualityComparer<TReason>.Default.GetHashCode(reason);
    }
    
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        return string.Format(null, StringTable.GetString(5038), new object[]
        {
            (reason == null) ? null : reason.ToString()
        });
    }
}
