/*
 * Carries a user name and message content as a mutable value with equality, hashing and text form
 * built from both strings. The operators route through object.Equals, which handles null operands
 * before calling the typed Equals.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed class UserMessage : IEquatable<UserMessage>
{
    public string UserName { get; set; }

    public string Content { get; set; }

    public override string ToString()
    {
        return $"{nameof(UserName)}: {UserName}, {nameof(Content)}: {Content}";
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
            // The hash depends on settable properties, so changing either one after the instance
            // is stored in a hash-based collection leaves it filed under its old hash.
            return ((UserName != null ? UserName.GetHashCode() : 0) * 397) ^
                   (Content != null ? Content.GetHashCode() : 0);
        }
    }

    public override bool Equals(object? other)
    {
        return ReferenceEquals(this, other) || other is UserMessage message && Equals(message);
    }

    public bool Equals(UserMessage? other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Ordinal comparison, where null equals null.
        return UserName == other.UserName && Content == other.Content;
    }

    public UserMessage Duplicate()
    {
        return new UserMessage
        {
            Content = Content,
            UserName = UserName
        };
    }
}
