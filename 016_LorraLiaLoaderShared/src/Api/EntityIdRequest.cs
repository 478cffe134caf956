/*
 * Wraps a single string Id with value equality, so two requests with the same Id, or both with a
 * null Id, compare equal and hash alike.
 */
using System;
namespace LorraLia.Loader.Shared.Api
{
    public sealed class EntityIdRequest : IEquatable<EntityIdRequest>
    {
    #region Overrides

        public override string ToString()
        {
            return $"{nameof(Id)}: {Id}";
        }

        public static bool operator !=(EntityIdRequest left, EntityIdRequest right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(EntityIdRequest left, EntityIdRequest right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            // A null Id hashes to 0, which matches Equals treating two null Ids as equal.
            return Id != null ? Id.GetHashCode() : 0;
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is EntityIdRequest other && Equals(other);
        }

        public bool Equals(EntityIdRequest other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // String == compares ordinally and case-sensitively, so "A1" and "a1" are different
            // ids.
            return Id == other.Id;
        }

    #endregion

        public string Id { get; set; }
    }
}
