/*
 * Holds what a login returns: a server version, license text, a token and a string-to-string
 * dictionary. ToString shows the token only as "***", and equality and hashing combine all four
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace LorraLia.Loader.Shared.Api;

public sealed partial class LoginResponse : IEquatable<LoginResponse>
{    
    public Version ServerVersion { get; set; }
    public string License { get; set; }
    public string Token { get; set; }
    public IDictionary<string, string> AssemblyKeyByName { get; set; }
    
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("TokenResponse").AppendLine().AppendLine("{");
        // StringBuilder.Append(object) appends nothing for null, so a null ServerVersion prints as
        // an empty value rather than "null".
        builder.Append('\t').Append("ServerVersion = ").Append(ServerVersion).AppendLine();
        builder.Append('\t').Append("License = ").Append(License == null ? "null" : $"\"{License}\"").AppendLine();
        builder.Append('\t').Append("Token = ").Append(Token == null ? "null" : "\"***\"").AppendLine();
        builder.Append('\t').Append("AssemblyKeyByName = ").Append(AssemblyKeyByName == null ? "null" : $"\"{AssemblyKeyByName}\"").AppendLine();
        return builder.Append('}').ToString();
    }

    public static bool operator !=(LoginResponse left, LoginResponse right) => !Equals(left, right);
    public static bool operator ==(LoginResponse left, LoginResponse right) => Equals(left, right);
    
    public override int GetHashCode()
    {
        unchecked
        {
            var hash = 149;
            // Version hashes by its components, so equal versions hash alike. The dictionary
            // contributes its own GetHashCode, which matches the object.Equals call used for it
            // below.
            hash = (hash * 397) ^ (this.ServerVersion != null ? this.ServerVersion.GetHashCode() : 0);
            hash = (hash * 397) ^ (this.License != null ? this.License.GetHashCode() : 0);
            hash = (hash * 397) ^ (this.Token != null ? this.Token.GetHashCode() : 0);
            hash = (hash * 397) ^ (this.AssemblyKeyByName != null ? this.AssemblyKeyByName.GetHashCode() : 0);
            return hash;
        }
    }

    public override bool Equals(object obj) => obj is LoginResponse other && Equals(other);

    public bool Equals(LoginResponse other)
    {
        if (ReferenceEquals(this, other)) return true;
        if (ReferenceEquals(null, other)) return false;
        // Version == compares component by component and handles nulls. The dictionary goes
        // through object.Equals, so the result depends on that dictionary type's own Equals.
        return ServerVersion == other.ServerVersion && License == other.License && Token == other.Token && Equals(AssemblyKeyByName, other.AssemblyKeyByName);
    }
}
