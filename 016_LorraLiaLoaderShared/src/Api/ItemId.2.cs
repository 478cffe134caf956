/*
 * Wraps a single string identifier with value equality, so two instances holding the same Id
 * compare equal and hash alike, for example as dictionary keys.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class ItemId : IEquatable<ItemId>
    {
        public string Id { get; set; }

        public override string ToString()
        {
            return $"{nameof(Id)}: {Id}";
        }

        public static bool operator !=(ItemId left, ItemId right)
        {
            return !(left == right);
        }

        public static bool operator ==(ItemId left, ItemId right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Id);
        }

        public override bool Equals(object obj)
        {
            return obj is ItemId other && Equals(other);
        }

        public bool Equals(ItemId other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Two ItemIds whose Id is null compare equal to each other.
            return Id == other.Id;
        }
    }
}
