/*
 * Holds a username and password hash. Unlike the other requests, equality needs both fields to
 * match, while the hash code uses Username alone. This stays consistent because equal objects
 * always share a Username.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class CredentialsRequest : IEquatable<CredentialsRequest>
    {
        public string Username { get; set; }
        public string PasswordHash { get; set; }
        
        #region Equality

        public override string ToString()
        {
            // PasswordHash is left out of the text form.
            return $"Username(Username: {Username})";
        }

        public static bool operator !=(CredentialsRequest left, CredentialsRequest right)
        {
            return !(left == right);
        }

        public static bool operator ==(CredentialsRequest left, CredentialsRequest right)
        {
            return object.Equals(left, right);
        }

        public override int GetHashCode()
        {
            return Username != null ? Username.GetHashCode() : 0;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CredentialsRequest);
        }

        public bool Equals(CredentialsRequest other)
        {
            if (ReferenceEquals(null, other))
                return false;
            // Both comparisons are ordinal, and two null values count as equal, so two instances
            // with unset fields are equal.
            return string.Equals(Username, other.Username) && string.Equals(PasswordHash, other.PasswordHash);
        }

        public CredentialsRequest Clone()
        {
            return new CredentialsRequest()
            {
                Username = Username,
                PasswordHash = PasswordHash,
            };
        }
        #endregion 
    }
}
