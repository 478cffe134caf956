/*
 * Carries a user name, client version and content string as a mutable message. Equals compares all
 * three properties, GetHashCode mixes in the same three, ToString prints them and Clone makes a
 * shallow copy. The == and != operators compare references only, so two separate instances with
 * equal fields are Equal but not ==.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed class ContentRequest : IEquatable<ContentRequest>
{
    /// <summary>
    /// User name
    /// </summary>
    public string Username { get; set; }

    public string ClientVersion { get; set; }

    public string Content { get; set; }

    #region Boilerplate

    public override string ToString()
    {
        return $"{nameof(ContentRequest)}(" +
               $"{nameof(Username)}={Username}, " +
               $"{nameof(ClientVersion)}={ClientVersion}, " +
               $"{nameof(Content)}={Content}" +
               $")";
    }
        
    public static bool operator !=( ContentRequest left, ContentRequest right)
    {
        return !ReferenceEquals(left, right);
    }

    public static bool operator ==(ContentRequest left, ContentRequest right)
    {
        return ReferenceEquals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Seeds 37 and multiplies by 23 before adding each property, with null counting as 0;
            // unchecked lets the sum wrap on overflow instead of throwing.
            var hashCode = 37;
            hashCode = hashCode * 23 + (Username?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + (ClientVersion?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + (Content?.GetHashCode() ?? 0);
            return hashCode;
        }

    }

    public override bool Equals(object obj)
    {
        return Equals(obj as ContentRequest);
    }

    public bool Equals(ContentRequest other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        if (ReferenceEquals(null, other))
        {
            return false;
        }
            
        // string.Equals is ordinal and treats two nulls as equal.
        return string.Equals(Username, other.Username) &&
               string.Equals(ClientVersion, other.ClientVersion) &&
               string.Equals(Content, other.Content);
    }
        
    /// <summary>
    /// MemberwiseClone copies the three string references into a new instance.
    /// </summary>
    public ContentRequest Clone(){return (ContentRequest)MemberwiseClone();}
        
#endregion
}
