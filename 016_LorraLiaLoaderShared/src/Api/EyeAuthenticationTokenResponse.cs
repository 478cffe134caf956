/*
 * Holds a server version, a license string, a token and a name-to-key dictionary, with value
 * equality over all four properties. The Version and string properties compare by value. The
 * dictionary is compared and hashed through its own Equals and GetHashCode, so with a plain
 * Dictionary two responses are equal only when they hold the very same dictionary instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Api;

[Serializable]
public sealed class EyeAuthenticationTokenResponse : IEquatable<EyeAuthenticationTokenResponse>
{
    /// <summary>
    /// Gets or sets the server version.
    /// </summary>
    public Version ServerVersion { get; set; }

    /// <summary>
    /// Gets or sets the license.
    /// </summary>
    public string License { get; set; }

    public string Token { get; set; }

    /// <summary>
    /// Gets or sets the assembly key by name.
    /// </summary>
    public IDictionary<string, string> AssemblyKeyByName { get; set; }

    public override string ToString()
    {
        // Only the number of dictionary entries is printed, and the null-conditional makes that
        // count null when the dictionary is null. Token is not printed.
        return StringExtensions.FormatWith("ServerVersion: {0}, License: {1}, AssemblyKeyCount: {2}", this.ServerVersion, this.License, this.AssemblyKeyByName?.Count);
    }

    public static bool operator !=(EyeAuthenticationTokenResponse left, EyeAuthenticationTokenResponse right)
    {
        return !(left == right);
    }

    public static bool operator ==(EyeAuthenticationTokenResponse left, EyeAuthenticationTokenResponse right)
    {
        return EqualityComparer<EyeAuthenticationTokenResponse>.Default.Equals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = (this.ServerVersion != null ? this.ServerVersion.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (this.License != null ? this.License.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (this.Token != null ? this.Token.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (this.AssemblyKeyByName != null ? this.AssemblyKeyByName.GetHashCode() : 0);
            return hashCode;
        }
    }

    public override bool Equals(object obj)
    {
        return this.Equals(obj as EyeAuthenticationTokenResponse);
    }

    public bool Equals(EyeAuthenticationTokenResponse other)
    {
        return other != null && (ReferenceEquals(this, other) || EqualityComparer<Version>.Default.Equals(this.ServerVersion, other.ServerVersion) && EqualityComparer<string>.Default.Equals(this.License, other.License) && EqualityComparer<string>.Default.Equals(this.Token, other.Token) && EqualityComparer<IDictionary<string, string>>.Default.Equals(this.AssemblyKeyByName, other.AssemblyKeyByName));
    }

    public EyeAuthenticationTokenResponse EyeAuth_Clone()
    {
        // The copy is shallow and shares the same AssemblyKeyByName instance. A change to that
        // dictionary through either object shows in both, and the two objects still compare equal.
        return this.MemberwiseClone() as EyeAuthenticationTokenResponse;
    }
}
