/*
 * Pairs a user name with message content as a mutable record whose equality and hash compare both
 * strings ordinally, by value rather than by reference.
 */
using System;
using System.Collections.Generic;
using RestEase;

#nullable enable
#pragma warning disable CS1591, CS0169, CS0649, CS8603, CS8625

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UserMessage : IEquatable<UserMessage>
    {
        public string UserName { get; set; }
        public string Content { get; set; }
        public override string ToString() => $"{nameof(UserMessage)} {{ {nameof(UserName)} = {UserName}, {nameof(Content)} = {Content} }}";
        public static bool operator !=(UserMessage left, UserMessage right) => !Equals(left, right);
        public static bool operator ==(UserMessage left, UserMessage right) => Equals(left, right);
        public override int GetHashCode() => HashCode.Combine(EqualityComparer<string>.Default.GetHashCode(UserName), EqualityComparer<string>.Default.GetHashCode(Content));
        public override bool Equals(object? obj) => Equals(obj as UserMessage);
        /// <summary>
        /// The reference check settles self-comparison first; two null Contents count as equal.
        /// </summary>
        public bool Equals(UserMessage? other) => ReferenceEquals(this, other) || other != null && EqualityComparer<string>.Default.Equals(UserName, other.UserName) && EqualityComparer<string>.Default.Equals(Content, other.Content);
        /// <summary>
        /// Shallow copy; both fields are immutable strings, so setting a property on the copy
        /// leaves the original unchanged.
        /// </summary>
        public UserMessage Copy() => (UserMessage) MemberwiseClone();
    }
}
