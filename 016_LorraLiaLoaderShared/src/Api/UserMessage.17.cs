/*
 * Holds a user name and message content and compares instances by value, treating two messages as
 * equal when both strings match exactly.
 */
using System;
namespace LorraLia.Loader.Shared.Api {

  public sealed class UserMessage : IEquatable<UserMessage>
  {

    public string UserName { get; set; }

    public string Content { get; set; }

    public static bool operator ==(UserMessage left, UserMessage right) { return (left is null ? right is null : left.Equals(right)); }

    public static bool operator !=(UserMessage left, UserMessage right) { return !(left == right); }

    public override int GetHashCode() { unchecked {
        // Starts at 1 and XORs in each non-empty field, so a message with both fields null or
        // empty hashes to 1.
        int hash = 1;
        if (!string.IsNullOrEmpty(UserName)) hash ^= UserName.GetHashCode();
        if (!string.IsNullOrEmpty(Content)) hash ^= Content.GetHashCode();
        return hash;
    } }

    public override bool Equals(object other) { return Equals(other as UserMessage); }
    public bool Equals(UserMessage other) {
        if (ReferenceEquals(other, null)) return false;
        if (ReferenceEquals(other, this)) return true;
        // String != compares ordinally and case-sensitively, and null matches only null.
        if (UserName != other.UserName) return false;
        if (Content != other.Content) return false;
        return true;
    }
  }

}
