using System;
using System.Collections.Generic;

/// <summary>
/// Represents a tuple with four components.
/// </summary>
/// <typeparam name="TReason">The type of the first component.</typeparam>
/// <typeparam name="TKey">The type of the second component.</typeparam>
/// <typeparam name="TCurrentIndex">The type of the third component.</typeparam>
/// <typeparam name="TPreviousIndex">The type of the fourth component.</typeparam>
/// <remarks>This instance is immutable. Even if the value of a property is itself a reference type, that value cannot be changed.</remarks>
internal sealed class IndexChange<TReason, TKey, TCurrentIndex, TPreviousIndex>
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
    public TKey Key { get; }

    /// <summary>
    /// Gets the third component of this tuple value.
    /// </summary>
    /// <value>The third component of this tuple value.</value>
    public TCurrentIndex CurrentIndex { get; }

    /// <summary>
    /// Gets the fourth component of this tuple value.
    /// </summary>
    /// <value>The fourth component of this tuple value.</value>
    public TPreviousIndex PreviousIndex { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="IndexChange{TReason, TKey, TCurrentIndex, TPreviousIndex}" /> class.
    /// </summary>
    /// <param name="reason">The first component of this tuple.</param>
    /// <param name="key">The second component of this tuple.</param>
    /// <param name="currentIndex">The third component of this tuple.</param>
    /// <param name="previousIndex">The fourth component of this tuple.</param>
    public IndexChange(TReason reason, TKey key, TCurrentIndex currentIndex, TPreviousIndex previousIndex)
    {
        this.Reason = reason;
        this.Key = key;
        this.CurrentIndex = currentIndex;
        this.PreviousIndex = previousIndex;
    }

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="obj">The object to compare with the current object.</param>
    /// <returns><see langword="true" /> if the values of the corresponding elements of this tuple are the same as those of <paramref name="obj" />; otherwise, <see langword="false" />.</returns>
    public override bool Equals(object obj)
        => ReferenceEquals(this, obj)
           || obj is IndexChange<TReason, TKey, TCurrentIndex, TPreviousIndex> other
           && EqualityComparer<TReason>.Default.Equals(this.Reason, other.Reason)
           && EqualityComparer<TKey>.Default.Equals(this.Key, other.Key)
           && EqualityComparer<TCurrentIndex>.Default.Equals(this.CurrentIndex, other.CurrentIndex)
           && EqualityComparer<TPreviousIndex>.Default.Equals(this.PreviousIndex, other.PreviousIndex);

    /// <summary>
    /// Returns a hash value for this tuple value.
    /// </summary>
    /// <returns>A hash value for this tuple value.</returns>
    public override int GetHashCode()
        => unchecked((((-1653351833 * -1521134295 + EqualityComparer<TReason>.Default.GetHashCode(this.Reason)) * -1521134295
                       + EqualityComparer<TKey>.Default.GetHashCode(this.Key)) * -1521134295
                      + EqualityComparer<TCurrentIndex>.Default.GetHashCode(this.CurrentIndex)) * -1521134295
                     + EqualityComparer<TPreviousIndex>.Default.GetHashCode(this.PreviousIndex));

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString()
        => string.Format((IFormatProvider)null, ResourceStrings.GetString(17442), new object[]
        {
            this.Reason?.ToString(),
            this.Key?.ToString(),
            this.CurrentIndex?.ToString(),
            this.PreviousIndex?.ToString()
        });
}
