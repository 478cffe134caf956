using System;
using System.Collections.Generic;

/// <summary>
/// Represents a tuple with two components.
/// </summary>
/// <typeparam name="TItem">The type of the first component.</typeparam>
/// <typeparam name="TKey">The type of the second component.</typeparam>
/// <remarks>This instance is immutable. Even if the value of a property is itself a reference type, that value cannot be changed.</remarks>
internal sealed class ItemKeyPair<TItem, TKey>
{
    /// <summary>
    /// Gets the first component of this tuple value.
    /// </summary>
    /// <value>The first component of this tuple value.</value>
    public TItem Item { get; }

    /// <summary>
    /// Gets the second component of this tuple value.
    /// </summary>
    /// <value>The second component of this tuple value.</value>
    public TKey Key { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ItemKeyPair{TItem, TKey}" /> class.
    /// </summary>
    /// <param name="item">The first component of this tuple.</param>
    /// <param name="key">The second component of this tuple.</param>
    public ItemKeyPair(TItem item, TKey key)
    {
        this.Item = item;
        this.Key = key;
    }

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="obj">The object to compare with the current object.</param>
    /// <returns><see langword="true" /> if the values of the corresponding elements of this tuple are the same as those of <paramref name="obj" />; otherwise, <see langword="false" />.</returns>
    public override bool Equals(object obj)
        => ReferenceEquals(this, obj)
           || obj is ItemKeyPair<TItem, TKey> other
           && EqualityComparer<TItem>.Default.Equals(this.Item, other.Item)
           && EqualityComparer<TKey>.Default.Equals(this.Key, other.Key);

    /// <summary>
    /// Returns a hash value for this tuple value.
    /// </summary>
    /// <returns>A hash value for this tuple value.</returns>
    public override int GetHashCode()
        => unchecked((-1358069404 * -1521134295 + EqualityComparer<TItem>.Default.GetHashCode(this.Item)) * -1521134295
                     + EqualityComparer<TKey>.Default.GetHashCode(this.Key));

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString()
        => string.Format((IFormatProvider)null, StringDecoder.GetString(17301), new object[]
        {
            this.Item?.ToString(),
            this.Key?.ToString()
        });
}
