using System;
using Newtonsoft.Json;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// A message with its sender's name. Equality uses both UserName and Content.
    /// </summary>
    public sealed class UserMessage : IEquatable<UserMessage>
    {
        public string UserName { get; set; }
        public string Content { get; set; }
        
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static bool operator !=(UserMessage left, UserMessage right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(UserMessage left, UserMessage right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null field counts as 0. UserName's hash is scaled by 397 so that swapping the
                // two values usually changes the hash.
                return ((UserName != null ? UserName.GetHashCode() : 0) * 397) ^ (Content != null ? Content.GetHashCode() : 0);
            }
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is UserMessage other && Equals(other);
        }

        public bool Equals(UserMessage other)
        {
            // Both fields are compared ordinally and case-sensitively.
            return other != null && UserName == other.UserName && Content == other.Content;
        }

        public UserMessage Clone() => new UserMessage
        {
            UserName = UserName,
            Content = Content
        };
    }
}
