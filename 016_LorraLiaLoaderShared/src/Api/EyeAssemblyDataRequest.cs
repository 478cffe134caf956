/*
 * Carries a user name, client version and content string as one serializable request with value
 * equality over all three strings. Equals, GetHashCode and the == and != operators all read the
 * same three properties, so two separate instances holding equal strings compare equal and share a
 * hash code. ToString prints all three values, and EyeAuth_Clone returns a shallow copy.
 */
using System;
using System.Collections.Generic;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Api;

[Serializable]
public sealed class EyeAssemblyDataRequest : IEquatable<EyeAssemblyDataRequest>
{
    /// <summary>
    /// Gets or sets the username.
    /// </summary>
    public string Username { get; set; }

    /// <summary>
    /// Gets or sets the client version.
    /// </summary>
    public string ClientVersion { get; set; }

    /// <summary>
    /// Gets or sets the content.
    /// </summary>
    public string Content { get; set; }

    public override string ToString()
    {
        return StringExtensions.FormatWith("Username: {0}, ClientVersion: {1}, Content: {2}", this.Username, this.ClientVersion, this.Content);
    }

    public static bool operator !=(EyeAssemblyDataRequest left, EyeAssemblyDataRequest right)
    {
        return !(left == right);
    }

    public static bool operator ==(EyeAssemblyDataRequest left, EyeAssemblyDataRequest right)
    {
        return EqualityComparer<EyeAssemblyDataRequest>.Default.Equals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Unchecked lets the multiply by 397 wrap on overflow instead of throwing, and a null
            // property adds 0. With only Content set, the result is Content's own hash: 0 stays 0
            // through the first two steps, then 0*397 ^ c = c.
            var hashCode = (this.Username != null ? this.Username.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (this.ClientVersion != null ? this.ClientVersion.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (this.Content != null ? this.Content.GetHashCode() : 0);
            return hashCode;
        }
    }

    public override bool Equals(object obj)
    {
        return this.Equals(obj as EyeAssemblyDataRequest);
    }

    public bool Equals(EyeAssemblyDataRequest other)
    {
        return other != null && (ReferenceEquals(this, other) || EqualityComparer<string>.Default.Equals(this.Username, other.Username) && EqualityComparer<string>.Default.Equals(this.ClientVersion, other.ClientVersion) && EqualityComparer<string>.Default.Equals(this.Content, other.Content));
    }

    public EyeAssemblyDataRequest EyeAuth_Clone()
    {
        return this.MemberwiseClone() as EyeAssemblyDataRequest;
    }
}
