/*
 * Carries a login attempt's username, password hash, client version, IP, machine name, environment
 * text and application instance GUID. Equals and GetHashCode cover all seven properties. The six
 * strings compare ordinally ignoring case and the GUID compares by value, with matching comparers
 * on both sides so equal requests hash equal. ToString prints only the username, client version,
 * machine name and instance id, so the password hash, IP and environment text stay out of its
 * text.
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

    public Guid ApplicationInstanceId { get; set; }

    public override string ToString()
    {
        return nameof(Username) + ": " + Username + ", " + nameof(ClientVersion) + ": " + ClientVersion + ", " + nameof(MachineName) + ": " + MachineName + ", " + nameof(ApplicationInstanceId) + ": " + ApplicationInstanceId;
    }

    public static bool operator !=(LoginRequest left, LoginRequest right)
    {
        return !Equals(left, right);
    }

    public static bool operator ==(LoginRequest left, LoginRequest right)
    {
        return Equals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // This uses the same multiply-by-397 and xor chain as the other API types, folding the
            // fields in declaration order. A null string contributes 0 and the GUID contributes
            // its own hash. Reordering the lines changes the value, but it stays consistent with
            // Equals.
            var result = Username != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Username) : 0;
            result = (result * 397) ^ (PasswordHash != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(PasswordHash) : 0);
            result = (result * 397) ^ (ClientVersion != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(ClientVersion) : 0);
            result = (result * 397) ^ (UserIp != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(UserIp) : 0);
            result = (result * 397) ^ (MachineName != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(MachineName) : 0);
            result = (result * 397) ^ (EnvironmentInfo != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(EnvironmentInfo) : 0);
            result = (result * 397) ^ ApplicationInstanceId.GetHashCode();
            return result;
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

        // The exact runtime type check rejects objects of any other type before the cast, which
        // cannot then fail.
        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((LoginRequest)obj);
    }

    public bool Equals(LoginRequest other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // The check stops at the first field that differs. PasswordHash ignores case, so "AB12"
        // equals "ab12".
        return string.Equals(Username, other.Username, StringComparison.OrdinalIgnoreCase) && 
               string.Equals(PasswordHash, other.PasswordHash, StringComparison.OrdinalIgnoreCase) && 
               string.Equals(ClientVersion, other.ClientVersion, StringComparison.OrdinalIgnoreCase) && 
               string.Equals(UserIp, other.UserIp, StringComparison.OrdinalIgnoreCase) && 
               string.Equals(MachineName, other.MachineName, StringComparison.OrdinalIgnoreCase) && 
               string.Equals(EnvironmentInfo, other.EnvironmentInfo, StringComparison.OrdinalIgnoreCase) && 
               ApplicationInstanceId.Equals(other.ApplicationInstanceId);
    }

    public LoginRequest Clone()
    {
        return (LoginRequest)MemberwiseClone();
    }
}
