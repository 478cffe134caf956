/*
 * Carries a user name, client version and content text as a mutable value object; equality,
 * hashing and the ==/!= operators compare the three strings ordinally, and Clone builds a new
 * instance with the same values. Every string property starts as null despite its non-nullable
 * type, so each member that reads them checks for null first.
 */
using System;

namespace LorraLia.Loader.Shared.Api {
    public sealed class ContentRequest : IEquatable<ContentRequest>
    {
        public string Username { get; set; } = default!;
        
        public string ClientVersion { get; set; } = default!;
        
        public string Content { get; set; } = default!;

        public override string ToString()
        {
            // Only the length of Content is printed, so the content text never appears in the
            // string; a null Content shows as (null).
            return $"{nameof(ContentRequest)}: { nameof(Username)}: { Username}, {nameof(ClientVersion)}: { ClientVersion}, { nameof(Content)}: {(Content != null ? $"Length: {Content.Length}" : "(null)")}";
        }

        public static bool operator !=(ContentRequest left, ContentRequest right)
        {
            // Static object.Equals returns true for two nulls and false for one, and otherwise
            // calls the virtual Equals(object) below.
            return !Equals(left, right);
        }

        public static bool operator ==(ContentRequest left, ContentRequest right)
        {
            return Equals(left, right);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                // Null fields count as 0 and unchecked lets the multiply wrap; with only
                // ClientVersion set, hashing to h, the steps give h and then h*397.
                var hashCode = (Username != null ? Username.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (ClientVersion != null ? ClientVersion.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Content != null ? Content.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <inheritdoc />
        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ContentRequest)obj);
        }

        /// <inheritdoc />
        public bool Equals(ContentRequest? other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(Username, other.Username) && string.Equals(ClientVersion, other.ClientVersion) && string.Equals(Content, other.Content);
        }
        
        public ContentRequest Clone()
        {
            return new ContentRequest
            {
                Username = Username,
                ClientVersion = ClientVersion,
                Content = Content
            };
        }
    }
}
