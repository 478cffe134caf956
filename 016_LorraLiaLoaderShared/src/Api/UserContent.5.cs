using System;

namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Value-equal record: two instances are equal when UserName and Content match ordinally, so case
/// and culture differences count as unequal.
/// </summary>
public sealed class UserContent : IEquatable<UserContent>
{
    public string UserName { get; set; }

    public string Content { get; set; }

    public override string ToString()
    {
        return $"UserContent {{ UserName = {UserName}, Content = {Content} }}";
    }

    /// <summary>Returns true if left and right are unequal.</summary>
    public static bool operator !=(UserContent left, UserContent right)
    {
        return !(left == right);
    }

    /// <summary>Returns true if left and right are equal.</summary>
    public static bool operator ==(UserContent left, UserContent right)
    {
        // Two nulls are equal; a null left with a non-null right is unequal, and a null left is
        // never dereferenced.
        return ReferenceEquals(left, right) || (left is not null && left.Equals(right));
    }

    public override int GetHashCode()
    {
        // Properties are settable, so changing one after the object is stored in a hash set or
        // used as a dictionary key loses it there.
        return HashCode.Combine(UserName, Content);
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as UserContent);
    }

    public bool Equals(UserContent other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return string.Equals(UserName, other.UserName, StringComparison.Ordinal) &&
               string.Equals(Content, other.Content, StringComparison.Ordinal);
    }
}
