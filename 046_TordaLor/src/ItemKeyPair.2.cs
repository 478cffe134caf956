/*
 * Immutable item-and-key pair with structural equality and hashing, so separately created pairs
 * with equal item and key can stand in for each other as set members or dictionary keys.
 */
using System;
using System.Collections.Generic;

internal sealed class ItemKeyPair<TL, TR>
{
    public TL Item { get; }

    public TR Key { get; }

    public ItemKeyPair(TL item, TR key)
    {
        Item = item;
        Key = key;
    }

    public override bool Equals(object? obj)
    {
        if ((object)this == obj)
        {
            return true;
        }

        return obj is ItemKeyPair<TL, TR> other
            && EqualityComparer<TL>.Default.Equals(Item, other.Item)
            && EqualityComparer<TR>.Default.Equals(Key, other.Key);
    }

    public override int GetHashCode()
    {
        return (unchecked(-1358069404 * -1521134295) + EqualityComparer<TL>.Default.GetHashCode(Item)) * -1521134295 + EqualityComparer<TR>.Default.GetHashCode(Key);
    }

    public override string ToString()
    {
        // Both members go into the format from ResourceStrings.GetString(7216), item first, and
        // null members print as empty text.
        return string.Format((IFormatProvider)null, ResourceStrings.GetString(7216), Item?.ToString(), Key?.ToString());
    }
}
