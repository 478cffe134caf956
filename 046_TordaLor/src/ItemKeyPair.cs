/*
 * Couples an item with a key in a read-only object that compares, hashes and prints by value,
 * using each type's default equality comparer. It can therefore serve as a dictionary key or set
 * member when both types do.
 */
using System;
using System.Diagnostics;

internal sealed class ItemKeyPair<TItem, TKey>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TItem _item;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TKey _key;

    /// <summary>
    ///   Gets the first item pair value.
    /// </summary>
    public TItem Item => _item;

    /// <summary>
    ///   Gets the second item pair value.
    /// </summary>
    public TKey Key => _key;

    /// <summary>
    /// Nothing is validated: either argument may be null or default and is stored as is.
    /// </summary>
    [DebuggerHidden]
    public ItemKeyPair(TItem item, TKey key)
    {
        _item = item;
        _key = key;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        if (this == obj)
        {
            return true;
        }

        if (!(obj is ItemKeyPair<TItem, TKey> other))
        {
            return false;
        }

        // The item is compared before the key, and both must match for the result to be true.
        if (!System.Collections.Generic.EqualityComparer<TItem>.Default.Equals(_item, other._item))
        {
            return false;
        }

        if (!System.Collections.Generic.EqualityComparer<TKey>.Default.Equals(_key, other._key))
        {
            return false;
        }

        return true;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        return (unchecked((-1358069404 * -1521134295) + System.Collections.Generic.EqualityComparer<TItem>.Default.GetHashCode(_item)) * -1521134295) + System.Collections.Generic.EqualityComparer<TKey>.Default.GetHashCode(_key);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // A null item or key prints as empty text within the resource format.
        return string.Format(ResourceStrings.GetString(13027), new object[2]
        {
            (_item == null) ? ((object)null) : _item.ToString(),
            (_key == null) ? ((object)null) : _key.ToString()
        });
    }
}
