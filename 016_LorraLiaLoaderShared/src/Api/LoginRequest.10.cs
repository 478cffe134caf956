/*
 * Bundles a login attempt, meaning user credentials, client version, address, machine and
 * environment details and an instance Guid, into one value-compared object. Equality requires all
 * seven members to match, and the hash code combines the same seven in the same order. Instances
 * with equal fields therefore behave as one key in hash-based collections.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
  public sealed class LoginRequest : IEquatable<LoginRequest>
  {
    public string? Username { get; set; }

    public string? PasswordHash { get; set; }

    public string? ClientVersion { get; set; }

    public string? UserIp { get; set; }

    public string? MachineName { get; set; }

    public string? EnvironmentInfo { get; set; }

    /// <summary>
    /// A Guid is a value type, so an unset id is Guid.Empty rather than null and is compared with
    /// == below.
    /// </summary>
    public Guid ApplicationInstanceId { get; set; }

    public override string ToString() => this.AsJson();

    public static bool operator !=(LoginRequest? left, LoginRequest? right) => !Equals(left, right);

    public static bool operator ==(LoginRequest? left, LoginRequest? right) => Equals(left, right);

    /// <summary>
    /// HashCode.Combine accepts up to eight values, and this call passes seven.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Username, PasswordHash, ClientVersion, UserIp, MachineName, EnvironmentInfo, ApplicationInstanceId);

    public override bool Equals(object? obj) => obj is LoginRequest other && Equals(other);

    public bool Equals(LoginRequest? value)
    {
        if (ReferenceEquals(null, value)) return false;
        if (ReferenceEquals(this, value)) return true;
        return string.Equals(Username, value.Username) && string.Equals(PasswordHash, value.PasswordHash) && string.Equals(ClientVersion, value.ClientVersion) && string.Equals(UserIp, value.UserIp) && string.Equals(MachineName, value.MachineName) && string.Equals(EnvironmentInfo, value.EnvironmentInfo) && ApplicationInstanceId == value.ApplicationInstanceId;
    }
  }
}
