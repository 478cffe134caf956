using System;
using System.Collections.Generic;

/// <summary>
/// Represents a tuple with three components.
/// </summary>
/// <typeparam name="TReason">The type of the first component.</typeparam>
/// <typeparam name="TType">The type of the second component.</typeparam>
/// <typeparam name="TRange">The type of the third component.</typeparam>
/// <remarks>This instance is immutable. Even if the value of a property is itself a reference type, that value cannot be changed.</remarks>
internal sealed class ReasonTypeRange<TReason, TType, TRange>
{
    /// <summary>
    /// Gets the first component of this tuple value.
    /// </summary>
    /// <value>The first component of this tuple value.</value>
    public TReason Reason { get; }

    /// <summary>
    /// Gets the second component of this tuple value.
    /// </summary>
    /// <value>The second component of this tuple value.</value>
    public TType Type { get; }

    /// <summary>
    /// Gets the third component of this tuple value.
    /// </summary>
    /// <value>The third component of this tuple value.</value>
    public TRange Range { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ReasonTypeRange{TReason, TType, TRange}" /> class.
    /// </summary>
    /// <param name="reason">The first component of this tuple.</param>
    /// <param name="type">The second component of this tuple.</param>
    /// <param name="range">The third component of this tuple.</param>
    public ReasonTypeRange(TReason reason, TType type, TRange range)
    {
        this.Reason = reason;
        this.Type = type;
        this.Range = range;
    }

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="obj">The object to compare with the current object.</param>
    /// <returns><see langword="true" /> if the values of the corresponding elements of this tuple are the same as those of <paramref name="obj" />; otherwise, <see langword="false" />.</returns>
    public override bool Equals(object obj)
        => ReferenceEquals(this, obj)
           || obj is ReasonTypeRange<TReason, TType, TRange> other
           && EqualityComparer<TReason>.Default.Equals(this.Reason, other.Reason)
           && EqualityComparer<TType>.Default.Equals(this.Type, other.Type)
           && EqualityComparer<TRange>.Default.Equals(this.Range, other.Range);

    /// <summary>
    /// Returns a hash value for this tuple value.
    /// </summary>
    /// <returns>A hash value for this tuple value.</returns>
    public override int GetHashCode()
        => unchecked(((230542637 * -1521134295 + EqualityComparer<TReason>.Default.GetHashCode(this.Reason)) * -1521134295
                      + EqualityComparer<TType>.Default.GetHashCode(this.Type)) * -1521134295
                     + EqualityComparer<TRange>.Default.GetHashCode(this.Range));

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString()
        => string.Format((IFormatProvider)null, StringDecoder.GetString(17554), new object[]
        {
            this.Reason?.ToString(),
            this.Type?.ToString(),
            this.Range?.ToString()
        });
}
