/*
 * Pairs a user name with a content string as a mutable value object. Equality, hash and ToString
 * all cover both properties, and neither is masked.
 */
using System;
using System.Text;

namespace LorraLia.Loader.Shared.Api;

public sealed partial class UserContentMessage : IEquatable<UserContentMessage>
{
    /// <summary>
    /// The property is spelled UserName here but Username in the request types, so any mapping
    /// between them must use each exact spelling.
    /// </summary>
    public string UserName { get; set; }
    public string Content { get; set; }
    
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("LicenseResponse").AppendLine().AppendLine("{");
        builder.Append('\t').Append("UserName = ").Append(UserName == null ? "null" : $"\"{UserName}\"").AppendLine();
        builder.Append('\t').Append("Content = ").Append(Content == null ? "null" : $"\"{Content}\"").AppendLine();
        return builder.Append('}').ToString();
    }

    public static bool operator !=(UserContentMessage left, UserContentMessage right) => !Equals(left, right);
    public static bool operator ==(UserContentMessage left, UserContentMessage right) => Equals(left, right);
    
    public override int GetHashCode()
    {
        unchecked
        {
            var hash = 149;
            // With both properties null the hash is 59153, then 23483741. Swapping the two strings
            // between properties usually changes the hash, because the first one is multiplied by
            // 397 one more time.
            hash = (hash * 397) ^ (this.UserName != null ? this.UserName.GetHashCode() : 0);
            hash = (hash * 397) ^ (this.Content != null ? this.Content.GetHashCode() : 0);
            return hash;
        }
    }

    public override bool Equals(object obj) => obj is UserContentMessage other && Equals(other);

    public bool Equals(UserContentMessage other)
    {
        if (ReferenceEquals(this, other)) return true;
        if (ReferenceEquals(null, other)) return false;
        return UserName == other.UserName && Content == other.Content;
    }
}
