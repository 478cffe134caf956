/*
 * Pairs a user name with message content, giving value equality and hashing over both strings and
 * a shallow copy through CloneUserMessage.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed class UserMessage : IEquatable <UserMessage>
{
    public string UserName { get; set; }

    public string Content { get; set; }

    public override string ToString()
    {
        // Prints only the type name, "[UserMessage()]", with neither field included.
        return string.Format("[{0}()]", GetType().Name);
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
            // The UserName hash times 397 is XORed with the Content hash, using 0 for a null
            // field.
            return ((UserName != null ? UserName.GetHashCode() : 0) * 397) ^ (Content != null ? Content.GetHashCode() : 0);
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

        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((UserMessage) obj);
    }

    public bool Equals(UserMessage other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Ordinal, case-sensitive comparison of both strings; null matches only null.
        return string.Equals(UserName, other.UserName) && string.Equals(Content, other.Content);
    }

    public UserMessage CloneUserMessage()
    {
        return new UserMessage
        {
            UserName = UserName,
            Content = Content
        };
    }
}
