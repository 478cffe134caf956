/*
 * Stores a reason, a type and a range as a three-field immutable value. Its equality, hash and
 * text form depend only on those fields, each compared with its type's default comparer.
 */
using System;
using System.Diagnostics;

internal sealed class ReasonTypeRange<TReason, TType, TRange>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TReason _reason;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TType _type;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TRange _range;

    public TReason Reason => _reason;

    public TType Type => _type;

    public TRange Range => _range;

    /// <summary>
    /// Values are stored without checks, so null is allowed for any reference-type argument.
    /// </summary>
    [DebuggerHidden]
    public ReasonTypeRange(TReason reason, TType type, TRange range)
    {
        _reason = reason;
        _type = type;
        _range = range;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        if (this == obj)
        {
            return true;
        }

        if (!(obj is ReasonTypeRange<TReason, TType, TRange> other))
        {
            return false;
        }

        // Fields are checked in the order reason, type, range, so a mismatch in reason skips the
        // other two comparisons.
        if (!System.Collections.Generic.EqualityComparer<TReason>.Default.Equals(_reason, other._reason))
        {
            return false;
        }

        if (!System.Collections.Generic.EqualityComparer<TType>.Default.Equals(_type, other._type))
        {
            return false;
        }

        if (!System.Collections.Generic.EqualityComparer<TRange>.Default.Equals(_range, other._range))
        {
            return false;
        }

        return true;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The reason hash is scaled by the multiplier twice, the type hash once and the range hash
        // not at all, so moving a value to another position changes the result.
        return (((unchecked((230542637 * -1521134295) + System.Collections.Generic.EqualityComparer<TReason>.Default.GetHashCode(_reason)) * -1521134295) + System.Collections.Generic.EqualityComparer<TType>.Default.GetHashCode(_type)) * -1521134295) + System.Collections.Generic.EqualityComparer<TRange>.Default.GetHashCode(_range);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // Each null field is passed as a null argument, which string.Format shows as empty text.
        // The three values go in as arguments 0 to 2.
        return string.Format(ResourceStrings.GetString(14252), new object[3]
        {
            (_reason == null) ? ((object)null) : _reason.ToString(),
            (_type == null) ? ((object)null) : _type.ToString(),
            (_range == null) ? ((object)null) : _range.ToString()
        });
    }
}
