/*
 * Wraps a single Id string with value equality on that Id, a null-tolerant hash code and a shallow
 * Clone.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class IdentityRequest : IEquatable<IdentityRequest>
    {
        public string Id
        {
            get;
            set;
        }

        public override string ToString()
        {
            return $"{{ {nameof(Id)} = {this.Id} }}";
        }
        
        public static bool operator !=(IdentityRequest left, IdentityRequest right)
        {
            return !(left == right);
        }
        
        /// <summary>
        /// The same reference is equal and one null is unequal; everything else falls through
        /// object.Equals to the typed Equals.
        /// </summary>
        public static bool operator ==(IdentityRequest left, IdentityRequest right)
        {
            if (ReferenceEquals(left, right))
                return true;
            if (left is null || right is null)
                return false;
            return Equals(left, right);
        }
        
        public override int GetHashCode()
        {
            int result = 17;
            // A null Id hashes as 0, so two requests whose Ids are both null hash alike, as Equals matches them.
            result = unchecked(31 * result + (this.Id?.GetHashCode() ?? 0));
            return result;
        }
        
        public override bool Equals(object obj)
        {
            return obj is IdentityRequest other && Equals(other);
        }
        
        public bool Equals(IdentityRequest other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // String == is ordinal and true for two nulls, so two requests with unset Ids are
            // equal.
            return Id == other.Id;
        }
        
        /// <summary>
        /// The shallow copy is a full copy here, since the only field is an immutable string.
        /// </summary>
        public IdentityRequest Clone()
        {
            return (IdentityRequest) MemberwiseClone();
        }
    }
}
