/*
 * Holds a username, client version and content string as a mutable request. Equality, hashing and
 * both operators depend on Username alone, so two requests from one user with different Content
 * compare equal and hash alike. Clone returns a separate object with the same three values.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class ContentRequest : IEquatable<ContentRequest>
    {
        public string Username { get; set; }
        public string ClientVersion { get; set; }
        public string Content { get; set; }

        #region Equality

        public override string ToString()
        {
            return $"Username(Username: {Username})";
        }

        public static bool operator !=(ContentRequest left, ContentRequest right)
        {
            return !(left == right);
        }

        /// <summary>
        /// object.Equals settles nulls first (both null gives true, one null gives false) and only
        /// then calls the virtual Equals, so neither operator throws on a null side.
        /// </summary>
        public static bool operator ==(ContentRequest left, ContentRequest right)
        {
            return object.Equals(left, right);
        }

        public override int GetHashCode()
        {
            return Username != null ? Username.GetHashCode() : 0;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ContentRequest);
        }

        public bool Equals(ContentRequest other)
        {
            if (ReferenceEquals(null, other))
                return false;
            return string.Equals(Username, other.Username);
        }

        public ContentRequest Clone()
        {
            return new ContentRequest()
            {
                Username = Username,
                ClientVersion = ClientVersion,
                Content = Content,
            };
        }
        #endregion 
    }
}
