/*
 * Carries the fields of a login attempt, six strings plus a Guid instance id, as a mutable value
 * object with value equality. Equals compares each string with ordinal equality, treats two nulls
 * as equal, and compares the Guid by value. == and != go through object.Equals, so null operands
 * are handled without calling Equals. GetHashCode folds all seven members in declaration order,
 * and ToString lists every field.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed class LoginRequest : IEquatable<LoginRequest>
{
    public string Username { get; set; }

    public string PasswordHash { get; set; }

    public string ClientVersion { get; set; }

    public string UserIp { get; set; }

    public string MachineName { get; set; }

    public string EnvironmentInfo { get; set; }

    /// <summary>
    /// Guid is a value type, so this is never null; a new instance holds Guid.Empty until it is
    /// set.
    /// </summary>
    public Guid ApplicationInstanceId { get; set; }

    public override string ToString()
    {
        return string.Format("Username: {0}, PasswordHash: {1}, ClientVersion: {2}, UserIp: {3}, MachineName: {4}, EnvironmentInfo: {5}, ApplicationInstanceId: {6}", (object) this.Username, (object) this.PasswordHash, (object) this.ClientVersion, (object) this.UserIp, (object) this.MachineName, (object) this.EnvironmentInfo, (object) this.ApplicationInstanceId);
    }

    public static bool operator !=(LoginRequest left, LoginRequest right)
    {
        return !object.Equals((object) left, (object) right);
    }

    public static bool operator ==(LoginRequest left, LoginRequest right)
    {
        return object.Equals((object) left, (object) right);
    }

    public override int GetHashCode()
    {
        // Before each member is added, the running value is multiplied by 17, so field order
        // affects the result. Null strings contribute 0, and the product soon leaves int range and
        // wraps in the default unchecked context.
        return ((((((47 * 17 + (object.ReferenceEquals((object) this.Username, (object) null) ? 0 : this.Username.GetHashCode())) * 17 + (object.ReferenceEquals((object) this.PasswordHash, (object) null) ? 0 : this.PasswordHash.GetHashCode())) * 17 + (object.ReferenceEquals((object) this.ClientVersion, (object) null) ? 0 : this.ClientVersion.GetHashCode())) * 17 + (object.ReferenceEquals((object) this.UserIp, (object) null) ? 0 : this.UserIp.GetHashCode())) * 17 + (object.ReferenceEquals((object) this.MachineName, (object) null) ? 0 : this.MachineName.GetHashCode())) * 17 + (object.ReferenceEquals((object) this.EnvironmentInfo, (object) null) ? 0 : this.EnvironmentInfo.GetHashCode())) * 17 + this.ApplicationInstanceId.GetHashCode();
    }

    public override bool Equals(object other)
    {
        return this.Equals(other as LoginRequest);
    }

    public bool Equals(LoginRequest other)
    {
        // The Guid is compared last with Guid.Equals directly, since it cannot be null.
        return other != null && (object.ReferenceEquals((object) this, (object) other) || (object.ReferenceEquals((object) this.Username, (object) other.Username) || string.Equals(this.Username, other.Username)) && (object.ReferenceEquals((object) this.PasswordHash, (object) other.PasswordHash) || string.Equals(this.PasswordHash, other.PasswordHash)) && (object.ReferenceEquals((object) this.ClientVersion, (object) other.ClientVersion) || string.Equals(this.ClientVersion, other.ClientVersion)) && (object.ReferenceEquals((object) this.UserIp, (object) other.UserIp) || string.Equals(this.UserIp, other.UserIp)) && (object.ReferenceEquals((object) this.MachineName, (object) other.MachineName) || string.Equals(this.MachineName, other.MachineName)) && (object.ReferenceEquals((object) this.EnvironmentInfo, (object) other.EnvironmentInfo) || string.Equals(this.EnvironmentInfo, other.EnvironmentInfo)) && this.ApplicationInstanceId.Equals(other.ApplicationInstanceId));
    }

    public LoginRequest Clone()
    {
        // The shallow copy is enough here because every field is an immutable string or a Guid
        // value.
        return ((LoginRequest) this.MemberwiseClone()) ?? throw new InvalidOperationException("Failure to clone the object");
    }
}
