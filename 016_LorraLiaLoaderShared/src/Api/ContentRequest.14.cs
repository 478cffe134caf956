using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Newtonsoft.Json;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Request for content from a user at a given client version; all three fields take part in
    /// equality and hashing.
    /// </summary>
    public sealed class ContentRequest : IEquatable<ContentRequest>
    {
        public string Username { get; set; }
        public string ClientVersion { get; set; }
        public string Content { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        public static bool operator !=(ContentRequest left, ContentRequest right)
        {
            return !(left == right);
        }

        public static bool operator ==(ContentRequest left, ContentRequest right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            // Hash input uses the same fields as Equals, so equal requests always share a hash.
            return $"{Username}|{ClientVersion}|{Content}".GetHashCode();
        }

        public override bool Equals(Object obj)
        {
            return Equals(obj as ContentRequest);
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison on each field; null fields compare equal to each
        /// other.
        /// </summary>
        public bool Equals(ContentRequest other)
        {
            return !ReferenceEquals(other, null) &&
                   string.Equals(Username, other?.Username) && string.Equals(ClientVersion, other?.ClientVersion) &&
                   string.Equals(Content, other?.Content);
        }

        public ContentRequest Clone()
        {
            return (ContentRequest)this.MemberwiseClone();
        }
    }
}
