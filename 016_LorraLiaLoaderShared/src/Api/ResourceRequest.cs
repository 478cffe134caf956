/*
 * Carries a username, a client version and a free-form Content string, compared by value over all
 * three and copied shallowly.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class ResourceRequest : IEquatable<ResourceRequest>
    {
        public string Username { get; set; }
        
        public string ClientVersion { get; set; }
        
        public string Content { get; set; }

        public override string ToString()
        {
            // Content is left out of the text, so a log line shows only who asked and with which
            // client version.
            return $"Token request ({nameof(Username)}: {Username}, {nameof(ClientVersion)}: {ClientVersion})";
        }

        public static bool operator !=(ResourceRequest left, ResourceRequest right) => !(left == right);

        public static bool operator ==(ResourceRequest left, ResourceRequest right) => left is null ? right is null : left.Equals(right);

        public override int GetHashCode() => HashCode.Combine(Username, ClientVersion, Content);

        public override bool Equals(object obj) => Equals(obj as ResourceRequest);

        public bool Equals(ResourceRequest other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // All three strings compare ordinally; a null Content equals only another null, not an
            // empty string.
            return Username == other.Username &&
                   ClientVersion == other.ClientVersion &&
                   Content == other.Content;
        }

        public ResourceRequest Clone()
        {
            return (ResourceRequest) MemberwiseClone();
        }
    }
}
