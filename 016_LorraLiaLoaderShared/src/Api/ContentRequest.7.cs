/*
 * Holds a username, a client version and a content string as a mutable request with value
 * equality. Two instances are equal when all three strings match ordinally, with null matching
 * only null. The hash code combines the same three values, and ToString renders the object through
 * the AsJson extension.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
  public sealed class ContentRequest : IEquatable<ContentRequest>
  {
    public string? Username { get; set; }

    public string? ClientVersion { get; set; }

    public string? Content { get; set; }

    public override string ToString() => this.AsJson();

    /// <summary>
    /// Both operators go through the static object.Equals, so two null references compare equal and
    /// a single null compares unequal without throwing.
    /// </summary>
    public static bool operator !=(ContentRequest? left, ContentRequest? right) => !Equals(left, right);

    public static bool operator ==(ContentRequest? left, ContentRequest? right) => Equals(left, right);

    public override int GetHashCode() => HashCode.Combine(Username, ClientVersion, Content);

    public override bool Equals(object? obj) => obj is ContentRequest other && Equals(other);

    public bool Equals(ContentRequest? value)
    {
        if (ReferenceEquals(null, value)) return false;
        if (ReferenceEquals(this, value)) return true;
        return string.Equals(Username, value.Username) && string.Equals(ClientVersion, value.ClientVersion) && string.Equals(Content, value.Content);
    }
  }
}
