/*
 * Pairs a user name with a password hash as a serializable value object. Equality, hashing and the
 * == / != operators use both properties, while ToString prints only the user name.
 */
using System;
using System.Collections.Generic;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Api;

[Serializable]
public sealed class EyeStartImpersonationRequest : IEquatable<EyeStartImpersonationRequest>
{
    /// <summary>
    /// Gets or sets the username.
    /// </summary>
    public string Username { get; set; }

    /// <summary>
    /// Gets or sets the password hash.
    /// </summary>
    public string PasswordHash { get; set; }

    public override string ToString()
    {
        return StringExtensions.FormatWith("Username: {0}", this.Username);
    }

    public static bool operator !=(EyeStartImpersonationRequest left, EyeStartImpersonationRequest right)
    {
        return !(left == right);
    }

    public static bool operator ==(EyeStartImpersonationRequest left, EyeStartImpersonationRequest right)
    {
        return EqualityComparer<EyeStartImpersonationRequest>.Default.Equals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // With only PasswordHash set, the hash is that string's own hash, because the null
            // Username gives 0 and 0*397 is 0. With both set, the hash is (u*397)^p, wrapping on
            // overflow inside unchecked.
            var hashCode = (this.Username != null ? this.Username.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (this.PasswordHash != null ? this.PasswordHash.GetHashCode() : 0);
            return hashCode;
        }
    }

    public override bool Equals(object obj)
    {
        return this.Equals(obj as EyeStartImpersonationRequest);
    }

    public bool Equals(EyeStartImpersonationRequest other)
    {
        return other != null && (ReferenceEquals(this, other) || EqualityComparer<string>.Default.Equals(this.Username, other.Username) && EqualityComparer<string>.Default.Equals(this.PasswordHash, other.PasswordHash));
    }

    /// <summary>
    /// A shallow copy is enough here because both properties are immutable strings.
    /// </summary>
    public EyeStartImpersonationRequest EyeAuth_Clone()
    {
        return this.MemberwiseClone() as EyeStartImpersonationRequest;
    }
}
