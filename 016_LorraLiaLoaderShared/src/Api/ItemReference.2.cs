/*
 * Wraps a single identifier and makes two references equal exactly when their Id strings are
 * equal, so it can serve as a key in hash-based collections.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class ItemReference : IEquatable<ItemReference>
    {
        public string Id { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            return $@"{nameof(ItemReference)} {{ {nameof(Id)} = {Id} }}";
        }

        public static bool operator !=(ItemReference left, ItemReference right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(ItemReference left, ItemReference right)
        {
            return Equals(left, right);
        }
        
        public override int GetHashCode()
        {
            unchecked
            {
                // A null Id hashes to 0, the same as any other null Id, which matches Equals,
                // where two null Ids compare equal.
                return Id != null ? Id.GetHashCode() : 0;
            }
        }
        
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ItemReference) obj);
        }
        
        public bool Equals(ItemReference other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            // This == is string equality, ordinal and null-aware, not reference identity. A
            // self-comparison also lands here and returns true.
            return Id == other.Id;
        }

        public ItemReference Clone()
        {
            // Clone gives a separate object that is still equal to this one.
            return new ItemReference
            {
                Id = Id
            };
        }
    }
}
