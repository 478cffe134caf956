/*
 * Pairs a username with a password hash in a request that compares by value: both strings must
 * match ordinally, and the hash code combines exactly those two fields.
 */
using System;

namespace LorraLia.Loader.Shared.Api {
  public sealed class CredentialsRequest : IEquatable<CredentialsRequest> {
    public string? Username { get; set; }

    public string? PasswordHash { get; set; }

    public override string ToString() => this.AsJson();

    public static bool operator !=(CredentialsRequest? left, CredentialsRequest? right) => !Equals(left, right);

    public static bool operator ==(CredentialsRequest? left, CredentialsRequest? right) => Equals(left, right);

    public override int GetHashCode() => HashCode.Combine(Username, PasswordHash);

    public override bool Equals(object? obj) => obj is CredentialsRequest other && Equals(other);

    public bool Equals(CredentialsRequest? value)
    {
        // Reached only with a non-null argument from the operators, but a direct call with null
        // still returns false.
        if (ReferenceEquals(null, value)) return false;
        if (ReferenceEquals(this, value)) return true;
        return string.Equals(Username, value.Username) && string.Equals(PasswordHash, value.PasswordHash);
    }
  }
}
