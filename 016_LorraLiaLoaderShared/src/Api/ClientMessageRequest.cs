/*
 * Carries a user name, a client version and a content string. Equality and hashing cover all three
 * strings, ToString prints every field, and CloneClientMessageRequest makes a field-by-field copy.
 * The == and != operators go through object.Equals, which handles nulls first. It then calls the
 * overridden Equals(object), which checks the runtime type before the typed Equals compares the
 * fields.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed class ClientMessageRequest : IEquatable <ClientMessageRequest>
{
    public string Username { get; set; }

    public string ClientVersion { get; set; }

    public string Content { get; set; }


    public override string ToString()
    {
        return $"[ClientMessageRequest Username={Username}, ClientVersion={ClientVersion}, Content={Content}]";
    }

    public static bool operator !=(ClientMessageRequest left, ClientMessageRequest right)
    {
        return !Equals(left, right);
    }

    public static bool operator ==(ClientMessageRequest left, ClientMessageRequest right)
    {
        return Equals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // The hash folds the strings in the order ClientVersion, Content, Username,
            // multiplying by 397 before each XOR; a null field adds 0, so an all-null request
            // hashes to 0.
            var hashCode = (ClientVersion != null ? ClientVersion.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (Content != null ? Content.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (Username != null ? Username.GetHashCode() : 0);
            return hashCode;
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

        // Requiring the exact runtime type keeps equality symmetric; the class is sealed, so this
        // only rejects objects of other types.
        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((ClientMessageRequest) obj);
    }

    public bool Equals(ClientMessageRequest other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Each comparison is ordinal and case-sensitive, and two null values count as equal.
        return string.Equals(ClientVersion, other.ClientVersion) && string.Equals(Content, other.Content) && string.Equals(Username, other.Username);
    }

    /// <summary>
    /// The copy is shallow, but every field is an immutable string, so the copy and the original
    /// can be changed independently.
    /// </summary>
    public ClientMessageRequest CloneClientMessageRequest()
    {
        return new ClientMessageRequest
        {
            Username = Username,
            ClientVersion = ClientVersion,
            Content = Content
        };
    }
}
