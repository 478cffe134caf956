/*
 * Request carrying a single Id whose equality and hash ignore letter case, so "abc" and "ABC" name
 * the same request.
 */
using System;
using System.Diagnostics;
using TordaLor.Converters;

namespace LorraLia.Loader.Shared.Api
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class IdentifierRequest : IEquatable<IdentifierRequest>
    {
        public string Id { get; set; }

        public override string ToString()
        {
            return Json.Stringify(this);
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
                // Uses the same OrdinalIgnoreCase comparer as Equals, so ids differing only in
                // case hash alike, as equality requires; a null Id hashes to 0.
                return (Id != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Id) : 0);
            }
        }

        public override bool Equals(object other)
        {
            return Equals(other as IdentifierRequest);
        }

        public bool Equals(IdentifierRequest other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // Ordinal case-insensitive comparison; two null Ids compare equal.
            return string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase);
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
