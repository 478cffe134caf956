/*
 * Pairs a user name with message content. Two instances are equal when both strings match
 * ordinally, and ToString, hashing and Clone use the same two fields.
 */
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UserMessage : global::System.IEquatable<UserMessage>
    {
        public string UserName { get; set; }
        public string Content { get; set; }
        public override string ToString()
        {
            var obj = this;
            return $$"""
            {{nameof(UserMessage)}} {
            	{{nameof(UserName)}} = {{obj.UserName}},
            	{{nameof(Content)}} = {{obj.Content}},
            }
            """;
        }
        public static bool operator !=(UserMessage? left, UserMessage? right)
            => !(left == right);
        public static bool operator ==(UserMessage? left, UserMessage? right)
            => EqualityComparer<UserMessage>.Default.Equals(left, right);
        public override int GetHashCode()
        {
            // A null field and an empty field give the same hash text yet differ under Equals,
            // which only costs a collision. String hashes in .NET are randomized per process, so
            // this value is not stable across runs.
            return $"{nameof(UserMessage)}|{UserName}|{Content}".GetHashCode();
        }
        public override bool Equals(object? obj)
            => Equals(obj as UserMessage);
        public bool Equals(UserMessage? obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Each field uses the default string comparer, so user names that differ only by case
            // are unequal.
            return
                EqualityComparer<string>.Default.Equals(UserName, obj.UserName)
                && EqualityComparer<string>.Default.Equals(Content, obj.Content)
                && true;
        }
        public UserMessage Clone()
            => new UserMessage
            {
                UserName = UserName,
                Content = Content,
            };
    }
}
