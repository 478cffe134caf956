using System;
using Google.Protobuf;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Wraps a single string id with value equality.
    /// </summary>
    public sealed class IdentifierRequest : IEquatable<IdentifierRequest>
    {
        public string Id { get; set; }

        public override string ToString()
        {
            return $"{nameof(Id)}: {Id}";
        }

        public static bool operator !=(IdentifierRequest left, IdentifierRequest right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(IdentifierRequest left, IdentifierRequest right)
        {
            return Equals(left, right);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                var result = 0;
                // A null id hashes to 0, the same as the hash of a default request.
                result = (result * 397) ^ (Id != null ? Id.GetHashCode() : 0);
                return result;
            }
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((IdentifierRequest) obj);
        }

        public bool Equals(IdentifierRequest other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            // Ordinal comparison, so ids that differ only in case are not equal.
            return string.Equals(this.Id, other.Id, StringComparison.Ordinal);
        }

        public IdentifierRequest Clone()
        {
            return new IdentifierRequest
            {
                Id = this.Id,
            };
        }
    }
}
