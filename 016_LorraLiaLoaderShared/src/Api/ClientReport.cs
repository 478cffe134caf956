/*
 * Holds a client report of a username, client version and free-text content as a mutable value
 * object. Equality and hashing compare all three strings ordinally but ignore case, and a null
 * field matches only null, so two reports that differ only in letter case are equal and hash
 * alike. The == and != operators go through object.Equals, which settles null operands before it
 * calls the instance Equals.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed class ClientReport : IEquatable<ClientReport>
{
    public string Username { get; set; }

    public string ClientVersion { get; set; }

    public string Content { get; set; }

    public override string ToString()
    {
        return nameof(Username) + ": " + Username + ", " + nameof(ClientVersion) + ": " + ClientVersion + ", " + nameof(Content) + ": " + Content;
    }

    public static bool operator !=(ClientReport left, ClientReport right)
    {
        return !Equals(left, right);
    }

    public static bool operator ==(ClientReport left, ClientReport right)
    {
        return Equals(left, right);
    }

    public override int GetHashCode()
    {
        // Fields are combined by multiplying by 397 and xoring. Unchecked lets the product wrap on
        // overflow instead of throwing. A null field adds 0, so a report whose fields are all null
        // hashes to 0.
        unchecked
        {
            var result = Username != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Username) : 0;
            result = (result * 397) ^ (ClientVersion != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(ClientVersion) : 0);
            result = (result * 397) ^ (Content != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Content) : 0);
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

        return Equals((ClientReport)obj);
    }

    public bool Equals(ClientReport other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return string.Equals(Username, other.Username, StringComparison.OrdinalIgnoreCase) && 
               string.Equals(ClientVersion, other.ClientVersion, StringComparison.OrdinalIgnoreCase) && 
               string.Equals(Content, other.Content, StringComparison.OrdinalIgnoreCase);
    }

    public ClientReport Clone()
    {
        // This is a shallow copy: the clone shares the same string instances, which cannot change
        // because strings are immutable.
        return (ClientReport)MemberwiseClone();
    }
}
