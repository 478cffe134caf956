/*
 * Immutable triple of a reason, a type and a range with value semantics, so two triples with equal
 * members count as equal and hash alike. The default comparers of the three type parameters decide
 * what equal means for each member.
 */
using System;
using System.Collections.Generic;

internal sealed class ReasonTypeRange<TReason, TType, TRange>
{
    public TReason Reason { get; }

    public TType Type { get; }

    public TRange Range { get; }

    public ReasonTypeRange(TReason reason, TType type, TRange range)
    {
        Reason = reason;
        Type = type;
        Range = range;
    }

    public override bool Equals(object? obj)
    {
        if ((object)this == obj)
        {
            return true;
        }

        // Members are checked in the order Reason, Type, Range, and the first mismatch ends the
        // test. Null, or a triple with other type arguments, fails the pattern.
        return obj is ReasonTypeRange<TReason, TType, TRange> other
            && EqualityComparer<TReason>.Default.Equals(Reason, other.Reason)
            && EqualityComparer<TType>.Default.Equals(Type, other.Type)
            && EqualityComparer<TRange>.Default.Equals(Range, other.Range);
    }

    public override int GetHashCode()
    {
        return
            (
                (
                    (
                        unchecked(
                            (
                                230542637 * -1521134295
                            ) + EqualityComparer<TReason>.Default.GetHashCode(Reason)
                        ) * -1521134295
                    ) + EqualityComparer<TType>.Default.GetHashCode(Type)
                ) * -1521134295
            ) + EqualityComparer<TRange>.Default.GetHashCode(Range);
    }

    public override string ToString()
    {
        // Members fill the format from ResourceStrings.GetString(6917) in the same order, and null
        // ones print as empty text.
        return string.Format(
            (IFormatProvider)null,
            ResourceStrings.GetString(6917),
            Reason?.ToString(),
            Type?.ToString(),
            Range?.ToString());
    }
}
