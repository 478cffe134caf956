/*
 * Pairs a user name with a password hash and compares and hashes on both values, while ToString
 * prints only the user name. Equality follows the null, reference and exact-type checks used by
 * the other API types, and CloneCredentials returns a new instance holding both strings.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed class Credentials : IEquatable <Credentials>
{
    public string Username { get; set; }
    
    public string PasswordHash { get; set; }

    public override string ToString()
    {
        return $"[Credentials Username={Username}]";
    }

    public static bool operator !=(Credentials left, Credentials right)
    {
        return !Equals(left, right);
    }

    public static bool operator ==(Credentials left, Credentials right)
    {
        return Equals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // The Username hash is multiplied by 397 and XORed with the PasswordHash hash; a null
            // field contributes 0.
            return ((Username != null ? Username.GetHashCode() : 0) * 397) ^ (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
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

        return Equals((Credentials) obj);
    }

    public bool Equals(Credentials other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // PasswordHash goes through object.Equals, which for two strings still compares their
        // contents.
        return string.Equals(Username, other.Username) && Equals(PasswordHash, other.PasswordHash);
    }

    public Credentials CloneCredentials()
    {
        return new Credentials
        {
            Username = Username,
            PasswordHash = PasswordHash
        };
    }
}
