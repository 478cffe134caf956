using System;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Identifier wrapper compared by the Id string.
    /// </summary>
    public sealed class EntityId : IEquatable<EntityId> {

        public string Id { get; set; }

        public static bool operator !=(EntityId left, EntityId right) {
            return !(left == right);
        }

        public static bool operator ==(EntityId left, EntityId right) {
            // Two nulls are equal; a null left side yields false.
            return ReferenceEquals(left, right) || left?.Equals(right) == true;
        }

        /// <summary>
        /// Provides hash code based on IEquatable&lt;A&gt; interface
        /// </summary>
        public override int GetHashCode() {
            // A null or empty Id hashes to 1.
            int hash = 1;
            if (!string.IsNullOrEmpty(Id)) hash ^= Id.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Checks equality of this object with another one of the same type
        /// using IEquatable&lt;A&gt; interface
        /// </summary>
        public override bool Equals(object other) {
            return Equals(other as EntityId);
        }

        /// <summary>
        /// Checks equality of this object with another one of the same type
        /// using IEquatable&lt;A&gt; interface
        /// </summary>
        public bool Equals(EntityId other) {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            // Ordinal comparison; a null Id equals only another null Id.
            return Id == other.Id;
        }
    }
}
