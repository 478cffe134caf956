/*
 * Wraps a single Id string as a value object whose equality, hash and ==/!= operators depend only
 * on Id, compared ordinally; Clone puts the same Id into a new instance.
 */
using System;

namespace LorraLia.Loader.Shared.Api {
    public sealed class EntityId : IEquatable<EntityId>
    {
        public string Id { get; set; } = default!;

        public override string ToString()
        {
            return $"{nameof(EntityId)}: {nameof(Id)}: {Id}";
        }

        public static bool operator !=(EntityId left, EntityId right)
        {
            // Two null references compare equal here and a null against an instance does not,
            // through static object.Equals.
            return !Equals(left, right);
        }

        public static bool operator ==(EntityId left, EntityId right)
        {
            return Equals(left, right);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                // A null Id hashes to 0; otherwise the string's own hash is used unchanged.
                var hashCode = (Id != null ? Id.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <inheritdoc />
        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((EntityId)obj);
        }

        /// <inheritdoc />
        public bool Equals(EntityId? other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(Id, other.Id);
        }
        
        public EntityId Clone()
        {
            return new EntityId
            {
                Id = Id
            };
        }
    }
}
