/*
 * Request payload holding one identifier string, with value equality, JSON text via
 * Format.CreateJsonContract and a shallow Clone.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class IdentifierRequest : IEquatable<IdentifierRequest>
    {
        public string Id { get; set; }

        public override string ToString()
        {
            return Format.CreateJsonContract(this);
        }

        public static bool operator !=(IdentifierRequest left, IdentifierRequest right)
        {
            return !(left == right);
        }

        public static bool operator ==(IdentifierRequest left, IdentifierRequest right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null Id hashes to 0, so every instance with a null Id shares that hash and
                // compares equal to the others.
                return (Id != null ? Id.GetHashCode() : 0);
            }
        }

        public override bool Equals(object other)
        {
            return Equals(other as IdentifierRequest);
        }

        public bool Equals(IdentifierRequest other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            return string.Equals(Id, other.Id);
        }

        public IdentifierRequest Clone()
        {
            // MemberwiseClone copies the Id reference; strings are immutable, so the copy can be
            // changed independently.
            return (IdentifierRequest) MemberwiseClone();
        }
    }
}
