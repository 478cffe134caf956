/*
 * Wraps a single string identifier so it can be compared, hashed and used as a dictionary key by
 * value rather than by reference.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class EntityId : IEquatable<EntityId>
    {
        public string Id { get; set; }

        public override string ToString()
        {
            return $"{nameof(Id)}: {Id}";
        }

        #region Equality

        public static bool operator !=(EntityId left, EntityId right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(EntityId left, EntityId right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null Id hashes to 0, which matches Equals, where two EntityIds with a null Id
                // are equal.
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

            // Reaches the typed Equals only after the null, same-reference and exact-type checks,
            // so a plain string or another type with the same text never matches.
            return obj.GetType() == GetType() && Equals((EntityId)obj);
        }

        public bool Equals(EntityId other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return string.Equals(Id, other.Id);
        }

        #endregion
        
        public EntityId Clone()
        {
            return (EntityId)MemberwiseClone();
        }
    }
}
