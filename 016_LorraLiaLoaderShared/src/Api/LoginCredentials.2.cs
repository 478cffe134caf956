/*
 * Holds a user name and a password hash, with equality and text based on the user name alone, plus
 * a shallow copy.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class LoginCredentials : IEquatable<LoginCredentials>
    {
        public string Username { get; set; }
        
        public string PasswordHash { get; set; }

        public override string ToString()
        {
            // PasswordHash never appears in the text form.
            return $"{nameof(Username)}: {Username}";
        }

        public static bool operator !=(LoginCredentials left, LoginCredentials right)
        {
            // object.Equals handles null operands, so the typed Equals only runs on two non-null
            // objects.
            return !Equals(left, right);
        }

        public static bool operator ==(LoginCredentials left, LoginCredentials right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            // Every instance hashes alike, which stays correct as Username changes.
            return 0;
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is LoginCredentials other && Equals(other);
        }

        public bool Equals(LoginCredentials other)
        {
            // PasswordHash is ignored, so the same user with different hashes compares equal.
            // other must not be null.
            return true
                   && Username == other.Username;
        }

        public LoginCredentials Clone()
        {
            return (LoginCredentials)MemberwiseClone();
        }
    }
}
