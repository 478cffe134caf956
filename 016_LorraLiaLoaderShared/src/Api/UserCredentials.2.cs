/*
 * Pairs a username with a password hash. Unlike the other API types, the username compares
 * case-sensitively while the password hash ignores case. So "Bob" and "bob" are different
 * credentials, but the hashes "AB" and "ab" match.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed class UserCredentials : IEquatable<UserCredentials>
{
    public string Username { get; set; }

    public string PasswordHash { get; set; }

    public override string ToString()
    {
        // Prints only the username and leaves the hash out.
        return Username;
    }

    public static bool operator !=(UserCredentials left, UserCredentials right)
    {
        return !Equals(left, right);
    }

    public static bool operator ==(UserCredentials left, UserCredentials right)
    {
        return Equals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Each field is hashed with the same comparer its Equals check uses: Ordinal for
            // Username and OrdinalIgnoreCase for PasswordHash. Changing one comparer without the
            // other would let equal objects hash differently.
            var result = Username != null ? StringComparer.Ordinal.GetHashCode(Username) : 0;
            result = (result * 397) ^ (PasswordHash != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(PasswordHash) : 0);
            return result;
        }
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj))
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((UserCredentials)obj);
    }

    public bool Equals(UserCredentials other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return string.Equals(Username, other.Username, StringComparison.Ordinal) && 
               string.Equals(PasswordHash, other.PasswordHash, StringComparison.OrdinalIgnoreCase);
    }

    public UserCredentials Clone()
    {
        return (UserCredentials)MemberwiseClone();
    }
}
