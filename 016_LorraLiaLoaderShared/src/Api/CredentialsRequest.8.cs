/*
 * Holds a user name and password hash as a mutable message whose equality, hash and ToString use
 * only Username. Two requests that differ only in PasswordHash are Equal and hash alike. The ==
 * and != operators compare references, not fields.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed class CredentialsRequest : IEquatable<CredentialsRequest>
{
    /// <summary>
    /// User name
    /// </summary>
    public string Username { get; set; }

    public string PasswordHash { get; set; }

    #region Boilerplate

    public override string ToString()
    {
        // PasswordHash is left out of this text.
        return $"{nameof(CredentialsRequest)}(" +
               $"{nameof(Username)}={Username}" +
               $")";
    }
        
    public static bool operator !=( CredentialsRequest left, CredentialsRequest right)
    {
        return !ReferenceEquals(left, right);
    }

    public static bool operator ==(CredentialsRequest left, CredentialsRequest right)
    {
        return ReferenceEquals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = 37;
            hashCode = hashCode * 23 + (Username?.GetHashCode() ?? 0);
            return hashCode;
        }

    }

    public override bool Equals(object obj)
    {
        return Equals(obj as CredentialsRequest);
    }

    public bool Equals(CredentialsRequest other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        if (ReferenceEquals(null, other))
        {
            return false;
        }
            
        // Only Username decides equality, and a null Username equals another null Username.
        return string.Equals(Username, other.Username);
    }
        
    public CredentialsRequest Clone(){return (CredentialsRequest)MemberwiseClone();}
        
#endregion
}
