/*
 * Wraps a single string Id as a value object: two instances are equal when their Ids match
 * ordinally, and the hash is the Id's own hash, or 0 for a null Id.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class ItemRef : IEquatable<ItemRef>
    {
        public string Id { get; set; }

        public override string ToString()
        {
            return $"{nameof(Id)}: {Id}";
        }

        public static bool operator !=(ItemRef left, ItemRef right)
        {
            return !(left == right);
        }

        public static bool operator ==(ItemRef left, ItemRef right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked {
                return Id is not null ? Id.GetHashCode() : 0;
            }
        }

        public override bool Equals(object obj)
        {
            return obj is ItemRef typedOther && Equals(typedOther);
        }

        /// <summary>
        /// Reads other.Id, so it needs a non-null argument; == and Equals(object) screen out nulls
        /// before calling it.
        /// </summary>
        public bool Equals(ItemRef other)
        {
            return string.Equals(Id, other.Id, StringComparison.Ordinal);
        }
    }
}
