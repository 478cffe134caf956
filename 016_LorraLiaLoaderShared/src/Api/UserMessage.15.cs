/*
 * Carries a user name and message content as nullable strings and compares instances by those two
 * values. Equals checks both fields, and the operators defer to it after a null check on the left
 * side. GetHashCode XORs the non-null fields onto a seed of 1, and Clone builds a new instance
 * with the same values.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Google.Protobuf;
using TordaLor;

namespace LorraLia.Loader.Shared.Api;

public sealed partial class UserMessage : IEquatable<UserMessage>
{
    public string? UserName { get; set; }

    public string? Content { get; set; }

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append("loader_UserMessage { ");
        sb.Append("UserName = ").Append(UserName).Append(", ");
        sb.Append("Content = ").Append(Content);
        return sb.Append(" }").ToString();
    }

    public static bool operator !=(UserMessage? left, UserMessage? right)
    {
        return !(left == right);
    }

    public static bool operator ==(UserMessage? left, UserMessage? right)
    {
        if (left is null)
        {
            return right is null;
        }

        return left.Equals(right);
    }

    public override int GetHashCode()
    {
        // With both fields null the hash stays 1; with only Content set it is 1 XOR the hash of
        // Content.
        var hash = 1;
        if (UserName != null)
        {
            hash ^= UserName.GetHashCode();
        }
        if (Content != null)
        {
            hash ^= Content.GetHashCode();
        }
        return hash;
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as UserMessage);
    }

    public bool Equals(UserMessage? other)
    {
        // Comparing an instance with itself returns true before any field is read.
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        if (other is null)
        {
            return false;
        }
        return UserName == other.UserName && Content == other.Content;
    }

    public UserMessage Clone()
    {
        return new UserMessage{UserName = UserName, Content = Content};
    }
}
