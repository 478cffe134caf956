/*
 * Wraps one string Id with value equality, a text form and a shallow copy.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class EntityReference : IEquatable<EntityReference>
    {
        public string Id { get; set; }

        public override string ToString()
        {
            return $"{nameof(Id)}: {Id}";
        }

        public static bool operator !=(EntityReference left, EntityReference right)
        {
            // These operators go through object.Equals, so comparing against null gives false and
            // two nulls give true.
            return !Equals(left, right);
        }

        public static bool operator ==(EntityReference left, EntityReference right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            // Returning 0 keeps equal references hashing alike whatever Id holds.
            return 0;
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is EntityReference other && Equals(other);
        }

        public bool Equals(EntityReference other)
        {
            // Only Id is compared. other must not be null.
            return true
                   && Id == other.Id;
        }

        public EntityReference Clone()
        {
            return (EntityReference)MemberwiseClone();
        }
    }
}
