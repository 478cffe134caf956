/*
 * Wraps a single optional id string with value equality. Two RequestId objects are equal when
 * their Id strings match ordinally, and a null Id equals only another null Id.
 */
using System;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Api
{
  public sealed class RequestId : IEquatable<RequestId>
  {
    public string? Id { get; set; }

    public override string ToString() => this.AsJson();

    public static bool operator !=(RequestId? left, RequestId? right) => !Equals(left, right);

    public static bool operator ==(RequestId? left, RequestId? right) => Equals(left, right);

    /// <summary>
    /// A null Id hashes to 0, matching the equality rule where two null Ids are equal.
    /// </summary>
    public override int GetHashCode() => Id != null ? Id.GetHashCode() : 0;

    public override bool Equals(object? obj) => obj is RequestId other && Equals(other);

    public bool Equals(RequestId? value)
    {
        if (ReferenceEquals(null, value)) return false;
        if (ReferenceEquals(this, value)) return true;
        return string.Equals(Id, value.Id);
    }
  }
}
