/*
 * Carries a login attempt: user name, password hash, client version, address, machine name,
 * environment text and an instance Guid. Equality, hashing and ToString cover all seven
 * properties. ToString prints the password hash only as "***" or null.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace LorraLia.Loader.Shared.Api;

public sealed partial class LoginRequest : IEquatable<LoginRequest>
{    
    public string Username { get; set; }
    public string PasswordHash { get; set; }
    public string ClientVersion { get; set; }
    public string UserIp { get; set; }
    public string MachineName { get; set; }
    public string EnvironmentInfo { get; set; }
    /// <summary>
    /// Guid is a value type, so an unset instance id is Guid.Empty rather than null. It is always
    /// printed, hashed and compared.
    /// </summary>
    public Guid ApplicationInstanceId { get; set; }
    
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("CredentialsRequest").AppendLine().AppendLine("{");
        builder.Append('\t').Append("Username = ").Append(Username == null ? "null" : $"\"{Username}\"").AppendLine();
        builder.Append('\t').Append("PasswordHash = ").Append(PasswordHash == null ? "null" : "\"***\"").AppendLine();
        builder.Append('\t').Append("ClientVersion = ").Append(ClientVersion == null ? "null" : $"\"{ClientVersion}\"").AppendLine();
        builder.Append('\t').Append("UserIp = ").Append(UserIp == null ? "null" : $"\"{UserIp}\"").AppendLine();
        builder.Append('\t').Append("MachineName = ").Append(MachineName == null ? "null" : $"\"{MachineName}\"").AppendLine();
        builder.Append('\t').Append("EnvironmentInfo = ").Append(EnvironmentInfo == null ? "null" : $"\"{EnvironmentInfo}\"").AppendLine();
        // The Guid is appended directly in its default hyphenated form, without the quotes the
        // string fields get.
        builder.Append('\t').Append("ApplicationInstanceId = ").Append(ApplicationInstanceId).AppendLine();
        return builder.Append('}').ToString();
    }

    public static bool operator !=(LoginRequest left, LoginRequest right) => !Equals(left, right);
    public static bool operator ==(LoginRequest left, LoginRequest right) => Equals(left, right);
    
    public override int GetHashCode()
    {
        unchecked
        {
            // Fields are folded in declaration order inside unchecked, so the repeated *397 wraps
            // around instead of throwing an OverflowException. A null string contributes 0.
            var hash = 149;
            hash = (hash * 397) ^ (this.Username != null ? this.Username.GetHashCode() : 0);
            hash = (hash * 397) ^ (this.PasswordHash != null ? this.PasswordHash.GetHashCode() : 0);
            hash = (hash * 397) ^ (this.ClientVersion != null ? this.ClientVersion.GetHashCode() : 0);
            hash = (hash * 397) ^ (this.UserIp != null ? this.UserIp.GetHashCode() : 0);
            hash = (hash * 397) ^ (this.MachineName != null ? this.MachineName.GetHashCode() : 0);
            hash = (hash * 397) ^ (this.EnvironmentInfo != null ? this.EnvironmentInfo.GetHashCode() : 0);
            hash = (hash * 397) ^ this.ApplicationInstanceId.GetHashCode();
            return hash;
        }
    }

    public override bool Equals(object obj) => obj is LoginRequest other && Equals(other);

    public bool Equals(LoginRequest other)
    {
        if (ReferenceEquals(this, other)) return true;
        if (ReferenceEquals(null, other)) return false;
        // String == compares ordinally and case-sensitively, so user names differing only in case
        // make unequal requests. The comparison stops at the first differing property, and the
        // Guid is compared by value.
        return Username == other.Username && PasswordHash == other.PasswordHash && ClientVersion == other.ClientVersion && UserIp == other.UserIp && MachineName == other.MachineName && EnvironmentInfo == other.EnvironmentInfo && ApplicationInstanceId.Equals(other.ApplicationInstanceId);
    }
}
