/*
 * Carries a username, client version and content string as one mutable value. Equality and hashing
 * cover all three strings, so two requests holding the same text compare and hash alike. Clone
 * gives a shallow copy.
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
            return $"{nameof(Username)}: {Username}, {nameof(ClientVersion)}: {ClientVersion}, {nameof(Content)}: {Content}";
        }

        #region Equality

        /// <summary>
        /// Both operators go through the static object.Equals. It returns true for two nulls and
        /// false for one null before calling the instance Equals, so neither operator recurses into
        /// itself.
        /// </summary>
        public static bool operator !=(ContentRequest left, ContentRequest right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(ContentRequest left, ContentRequest right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null field counts as 0, and unchecked lets the 397 multiply wrap instead of
                // throwing. Example: Username hash 1, ClientVersion hash 2 and a null Content give
                // (1*397)^2 = 399, then 399*397 ^ 0 = 158403.
                var result = Username != null ? Username.GetHashCode() : 0;
                result = (result * 397) ^ (ClientVersion != null ? ClientVersion.GetHashCode() : 0);
                result = (result * 397) ^ (Content != null ? Content.GetHashCode() : 0);
                return result;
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

            return obj.GetType() == GetType() && Equals((ContentRequest)obj);
        }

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

            return string.Equals(Username, other.Username) && string.Equals(ClientVersion, other.ClientVersion) && string.Equals(Content, other.Content);
        }

        #endregion
        
        public ContentRequest Clone()
        {
            return (ContentRequest)MemberwiseClone();
        }
    }
}
