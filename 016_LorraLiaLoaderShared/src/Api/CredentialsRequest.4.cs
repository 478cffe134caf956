/*
 * Request object pairing a username with a password hash, with JSON ToString and value equality
 * over both fields. The properties have setters and feed the hash, so an instance used as a
 * dictionary key must not be changed while stored.
 */
using System;
using System.Diagnostics;
using TordaLor.Converters;

namespace LorraLia.Loader.Shared.Api
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class CredentialsRequest : IEquatable<CredentialsRequest>
    {
        public string Username { get; set; }

        public string PasswordHash { get; set; }

        public override string ToString()
        {
            return Json.Stringify(this);
        }

        public static bool operator !=(CredentialsRequest left, CredentialsRequest right)
        {
            return !(left == right);
        }

        public static bool operator ==(CredentialsRequest left, CredentialsRequest right)
        {
            // Both nulls compare equal and one null compares unequal before the typed Equals is
            // reached.
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Same 397 multiply-and-XOR scheme as the other request types; unchecked allows
                // wraparound and a null field contributes 0.
                return ((Username != null ? Username.GetHashCode() : 0) * 397) ^ (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
            }
        }

        public override bool Equals(object other)
        {
            return Equals(other as CredentialsRequest);
        }

        public bool Equals(CredentialsRequest other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // Ordinal, case-sensitive comparison, so "Bob" and "bob" are different users here.
            return string.Equals(Username, other.Username) && string.Equals(PasswordHash, other.PasswordHash);
        }

        public CredentialsRequest Clone()
        {
            return new CredentialsRequest
            {
                Username = Username,
                PasswordHash = PasswordHash
            };
        }
    }
}
