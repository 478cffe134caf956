/*
 * Request that carries a username, a client version and a content string, compared by value. The
 * operators and both Equals overloads end in the same three-field check, and GetHashCode combines
 * the same fields, so equal requests hash alike.
 */
using System;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Grpc.Core.Logging;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class ContentRequest : IEquatable<ContentRequest>
    {
        public string Username { get; set; } = "";

        public string ClientVersion { get; set; } = "";

        public string Content { get; set; } = "";

        /// <summary>
        /// Resolves to static object.Equals, so two nulls compare equal and a single null compares
        /// unequal without reaching the typed Equals.
        /// </summary>
        public static bool operator !=(ContentRequest left, ContentRequest right) => !Equals(left, right);

        public static bool operator ==(ContentRequest left, ContentRequest right) => Equals(left, right);

        public override int GetHashCode() => HashCode.Combine(Username, ClientVersion, Content);

        public override bool Equals(object obj) => ReferenceEquals(this, obj) || obj is ContentRequest other && Equals(other);

        public bool Equals(ContentRequest other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Ordinal and case-sensitive: "Bob" and "bob" make unequal requests.
            return Username == other.Username &&
                   ClientVersion == other.ClientVersion &&
                   Content == other.Content;
        }

        public ContentRequest Clone()
        {
            var result = new ContentRequest
            {
                Username = Username,
                ClientVersion = ClientVersion,
                Content = Content
            };
            return result;
        }
    }
}
