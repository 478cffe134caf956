/*
 * Carries a user name, a client version and a content string, with value equality over all three,
 * a text form without Content, and a shallow copy.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class ContentRequest : IEquatable<ContentRequest>
    {
        public string Username { get; set; }
        
        public string ClientVersion { get; set; }
        
        public string Content { get; set; }

        public override string ToString()
        {
            // Content is left out of the text, so printing a request never includes its payload.
            return $"{nameof(Username)}: {Username}, {nameof(ClientVersion)}: {ClientVersion}";
        }

        public static bool operator !=(ContentRequest left, ContentRequest right)
        {
            // object.Equals returns true for two nulls and false when only one side is null, so
            // these operators never call the typed Equals with null.
            return !Equals(left, right);
        }

        public static bool operator ==(ContentRequest left, ContentRequest right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            // A constant hash stays valid for equal objects even after a property changes, at the
            // cost of every key landing in one bucket.
            return 0;
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is ContentRequest other && Equals(other);
        }

        public bool Equals(ContentRequest other)
        {
            // Username, ClientVersion and Content are compared. other must not be
            // null.
            return true
                   && Username == other.Username
                   && ClientVersion == other.ClientVersion
                   && Content == other.Content;
        }

        public ContentRequest Clone()
        {
            // The copy holds the same strings, which cannot be changed, so editing a copy's
            // property leaves the original alone.
            return (ContentRequest)MemberwiseClone();
        }
    }
}
