/*
 * Carries a user name and a content string as a message with value equality over both fields;
 * ToString gives the ToJson form of the instance.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UserContentMessage : IEquatable<UserContentMessage>
    {
        public string UserName { get; set; }
        
        public string Content { get; set; }
        

        public override string ToString()
        {
            return this.ToJson();
        }

        #region Equality

        public static bool operator !=(UserContentMessage left, UserContentMessage right)
        {
            return !(left == right);
        }

        public static bool operator ==(UserContentMessage left, UserContentMessage right)
        {
            return EqualityComparer<UserContentMessage>.Default.Equals(left, right);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(UserName, Content);
        }

        public override bool Equals(object obj)
        {
            return obj is UserContentMessage other && Equals(other);
        }

        /// <summary>
        /// Comparison is ordinal and case-sensitive, so UserName "ab" and "AB" make different
        /// messages, and a null field matches only another null.
        /// </summary>
        public bool Equals(UserContentMessage other)
        {
            return string.Equals(UserName, other.UserName) && string.Equals(Content, other.Content);
        }

        #endregion
    }
}
