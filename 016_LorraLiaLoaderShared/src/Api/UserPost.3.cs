using System;
using System.Collections.Generic;

#pragma warning disable 0414, 0169, 0618, 1591

namespace LorraLia.Loader.Shared.Api
{
  /// <summary>
  /// Equality and hashing go by the string values of both properties, so two posts with the same
  /// user name and text count as equal. Mutating a post after using it as a dictionary key changes
  /// its hash.
  /// </summary>
  public sealed class UserPost : global::System.IEquatable<UserPost>
  {
    /// <summary>Field for username</summary>
    public string UserName { get; set; } = "";

    /// <summary>Field for content</summary>
    public string Content { get; set; } = "";

    /// <summary>Returns a string that represents the current object.</summary>
    public override string ToString()
    {
      // Values are inserted as they are with no escaping, so a quote or backslash in a field makes
      // the output invalid JSON.
      return $"{{ \"userName\": \"{UserName}\", \"content\": \"{Content}\" }}";
    }

    /// <summary>Compares two messages for equality</summary>
    public static bool operator ==(UserPost left, UserPost right)
    {
      // This also covers both operands being null, which compare equal.
      if (object.ReferenceEquals(left, right))
      {
        return true;
      }
      if ((left is null) || (right is null))
      {
        return false;
      }
      return left.Equals(right);
    }

    /// <summary>Compares two messages for inequality</summary>
    public static bool operator !=(UserPost left, UserPost right)
    {
      return !(left == right);
    }

    /// <summary>
    /// Gets the hash code of the object by XOR'ing all its non-empty fields.
    /// </summary>
    public override int GetHashCode()
    {
      int hash = 1;
      // Empty fields are skipped, and XOR with an empty string's hash would not change equality
      // anyway. A null field throws here because Length is read.
      if (UserName.Length != 0) hash ^= global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(UserName);
      if (Content.Length != 0) hash ^= global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Content);
      return hash;
    }

    /// <summary>
    /// Compares this object to the specified object.
    /// </summary>
    /// <param name="other">object to which to compare</param>
    /// <returns>Flag indicating whether the objects are equal</returns>
    public override bool Equals(object other) => Equals(other as UserPost);

    /// <summary>
    /// Determines whether the specific message is equal to the current object.
    /// </summary>
    /// <param name="other">Message to compare to the current message.</param>
    public bool Equals(UserPost other)
    {
      if (ReferenceEquals(other, null))
      {
        return false;
      }
      if (ReferenceEquals(other, this))
      {
        return true;
      }
      // String comparison is ordinal and case-sensitive.
      if (UserName != other.UserName) return false;
      if (Content != other.Content) return false;
      return true;
    }

    /// <summary>
    /// Creates a deep clone of this object.
    /// </summary>
    /// <returns>A deep clone of this object.</returns>
    public UserPost Clone()
    {
      // Strings are immutable, so copying the references gives a clone that is fully independent.
      UserPost clone = new UserPost();
      clone.UserName = UserName;
      clone.Content = Content;
      return clone;
    }

  }

}
