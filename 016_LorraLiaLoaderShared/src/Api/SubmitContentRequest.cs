/*
 * Packages a user name, client version and free-form content string with member-wise value
 * equality. ToString prints all three in full, with nothing masked.
 */
using System;
using System.Text;

namespace LorraLia.Loader.Shared.Api;

public sealed partial class SubmitContentRequest : IEquatable<SubmitContentRequest>
{
    public string Username { get; set; }
    public string ClientVersion { get; set; }
    public string Content { get; set; }
    
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("FetchAssemblyRequest").AppendLine().AppendLine("{");
        builder.Append('\t').Append("Username = ").Append(Username == null ? "null" : $"\"{Username}\"").AppendLine();
        builder.Append('\t').Append("ClientVersion = ").Append(ClientVersion == null ? "null" : $"\"{ClientVersion}\"").AppendLine();
        // Content is written verbatim between quotes, so any newlines or quotes inside it pass
        // into the output as they are.
        builder.Append('\t').Append("Content = ").Append(Content == null ? "null" : $"\"{Content}\"").AppendLine();
        return builder.Append('}').ToString();
    }

    public static bool operator !=(SubmitContentRequest left, SubmitContentRequest right) => !Equals(left, right);
    public static bool operator ==(SubmitContentRequest left, SubmitContentRequest right) => Equals(left, right);
    
    public override int GetHashCode()
    {
        unchecked
        {
            // With all three fields null the hash goes 149*397 = 59153, then 59153*397 = 23483741.
            // Next, 23483741*397 exceeds int range and wraps inside unchecked instead of throwing.
            var hash = 149;
            hash = (hash * 397) ^ (this.Username != null ? this.Username.GetHashCode() : 0);
            hash = (hash * 397) ^ (this.ClientVersion != null ? this.ClientVersion.GetHashCode() : 0);
            hash = (hash * 397) ^ (this.Content != null ? this.Content.GetHashCode() : 0);
            return hash;
        }
    }

    public override bool Equals(object obj) => obj is SubmitContentRequest other && Equals(other);

    public bool Equals(SubmitContentRequest other)
    {
        if (ReferenceEquals(this, other)) return true;
        if (ReferenceEquals(null, other)) return false;
        // Returns false at the first differing property, comparing strings ordinally; two nulls in
        // the same property count as equal.
        return Username == other.Username && ClientVersion == other.ClientVersion && Content == other.Content;
    }
}
