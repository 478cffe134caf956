using System;
using System.Collections.Generic;
using LorraLia.Loader.Shared.Scaffolding;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Wraps a single identifier string. Equality and hashing use that string alone.
    /// </summary>
    public sealed class IdentifierRequest : IEquatable<IdentifierRequest>
    {
        public string Id { get; set; }

        public override string ToString()
        {
            return $"IdentifierRequest: {Id}";
        }

        public static bool operator !=(IdentifierRequest left, IdentifierRequest right) => !(left == right);

        public static bool operator ==(IdentifierRequest left, IdentifierRequest right) => EqualityComparer<IdentifierRequest>.Default.Equals(left, right);

        public override int GetHashCode()
        {
            unchecked
            {
                // A null Id hashes to 0, so two requests with null ids are equal and hash alike.
                var hashCode = Id?.GetHashCode() ?? 0;
                return hashCode;
            }
        }

        public override bool Equals(object other) => Equals(other as IdentifierRequest);

        public bool Equals(IdentifierRequest other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // An ordinal comparison that is case-sensitive. Two null ids count as equal.
            return Id == other.Id;
        }

        public IdentifierRequest Clone()
        {
            return new IdentifierRequest
            {
                Id = Id
            };
        }
    }
}
