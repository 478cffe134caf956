/*
 * Wraps a single string Id, and equality, hashing and the text form all derive from it. Requests
 * with the same Id are interchangeable as dictionary keys, and Clone copies just that Id.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class ItemRequest : IEquatable<ItemRequest>
    {
        public string Id { get; set; }

        #region Equality

        public override string ToString()
        {
            return $"Id({Id})";
        }

        public static bool operator !=(ItemRequest left, ItemRequest right)
        {
            return !(left == right);
        }

        public static bool operator ==(ItemRequest left, ItemRequest right)
        {
            return object.Equals(left, right);
        }

        public override int GetHashCode()
        {
            // A null Id hashes to 0, which matches Equals, where two null Ids are equal.
            return Id != null ? Id.GetHashCode() : 0;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ItemRequest);
        }

        public bool Equals(ItemRequest other)
        {
            if (ReferenceEquals(null, other))
                return false;
            return string.Equals(Id, other.Id);
        }

        public ItemRequest Clone()
        {
            return new ItemRequest()
            {
                Id = Id,
            };
        }
        #endregion 
    }
}
