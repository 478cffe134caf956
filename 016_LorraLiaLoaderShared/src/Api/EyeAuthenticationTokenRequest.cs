/*
 * Bundles a user name, password hash, client version, IP, machine name, environment text and an
 * instance Guid into one serializable request. All seven properties take part in equality and
 * hashing, so changing any one of them changes both results. The == and != operators go through
 * the same Equals, and EyeAuth_Clone copies every value into a new instance. ToString lists every
 * property except PasswordHash.
 */
using System;
using System.Collections.Generic;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Api;

[Serializable]
public sealed class EyeAuthenticationTokenRequest : IEquatable<EyeAuthenticationTokenRequest>
{
    /// <summary>
    /// Gets or sets the username.
    /// </summary>
    public string Username { get; set; }

    /// <summary>
    /// Gets or sets the password hash.
    /// </summary>
    public string PasswordHash { get; set; }

    /// <summary>
    /// Gets or sets the client version.
    /// </summary>
    public string ClientVersion { get; set; }

    /// <summary>
    /// Gets or sets the user ip.
    /// </summary>
    public string UserIp { get; set; }

    /// <summary>
    /// Gets or sets the machine name.
    /// </summary>
    public string MachineName { get; set; }

    /// <summary>
    /// Gets or sets the environment info.
    /// </summary>
    public string EnvironmentInfo { get; set; }

    /// <summary>
    /// Gets or sets the application instance id.
    /// </summary>
    public Guid ApplicationInstanceId { get; set; }

    public override string ToString()
    {
        // PasswordHash is the only property not printed, and the Guid appears in its default text
        // form.
        return StringExtensions.FormatWith("Username: {0}, ClientVersion: {1}, UserIp: {2}, MachineName: {3}, EnvironmentInfo: {4}, ApplicationInstanceId: {5}", this.Username, this.ClientVersion, this.UserIp, this.MachineName, this.EnvironmentInfo, this.ApplicationInstanceId);
    }

    public static bool operator !=(EyeAuthenticationTokenRequest left, EyeAuthenticationTokenRequest right)
    {
        return !(left == right);
    }

    public static bool operator ==(EyeAuthenticationTokenRequest left, EyeAuthenticationTokenRequest right)
    {
        return EqualityComparer<EyeAuthenticationTokenRequest>.Default.Equals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = (this.Username != null ? this.Username.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (this.PasswordHash != null ? this.PasswordHash.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (this.ClientVersion != null ? this.ClientVersion.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (this.UserIp != null ? this.UserIp.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (this.MachineName != null ? this.MachineName.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (this.EnvironmentInfo != null ? this.EnvironmentInfo.GetHashCode() : 0);
            // Guid is a struct and is never null, so it needs no null check and always mixes in
            // its own hash as the last step.
            hashCode = (hashCode * 397) ^ this.ApplicationInstanceId.GetHashCode();
            return hashCode;
        }
    }

    public override bool Equals(object obj)
    {
        return this.Equals(obj as EyeAuthenticationTokenRequest);
    }

    public bool Equals(EyeAuthenticationTokenRequest other)
    {
        // `other != null` runs the overloaded operator, which reaches EqualityComparer.Default.
        // That comparer returns false for a null side without calling back into this method, so
        // there is no recursion. ReferenceEquals short-cuts the same instance, and the seven
        // property comparisons stop at the first mismatch.
        return other != null && (ReferenceEquals(this, other) || EqualityComparer<string>.Default.Equals(this.Username, other.Username) && EqualityComparer<string>.Default.Equals(this.PasswordHash, other.PasswordHash) && EqualityComparer<string>.Default.Equals(this.ClientVersion, other.ClientVersion) && EqualityComparer<string>.Default.Equals(this.UserIp, other.UserIp) && EqualityComparer<string>.Default.Equals(this.MachineName, other.MachineName) && EqualityComparer<string>.Default.Equals(this.EnvironmentInfo, other.EnvironmentInfo) && EqualityComparer<Guid>.Default.Equals(this.ApplicationInstanceId, other.ApplicationInstanceId));
    }

    public EyeAuthenticationTokenRequest EyeAuth_Clone()
    {
        // MemberwiseClone copies every field, and the strings and the Guid need no deeper copy
        // because none of them can be changed in place.
        return this.MemberwiseClone() as EyeAuthenticationTokenRequest;
    }
}
