/*
 * Carries a login reply: server version, license text, token and a name-to-key map. Equality and
 * hashing look only at License and Token, compared ordinally ignoring case, so two responses with
 * different ServerVersion or AssemblyKeyByName still count as equal. ToString shows only the
 * license.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api;

public sealed class LoginResponse : IEquatable<LoginResponse>
{
    public Version ServerVersion { get; set; }

    public string License { get; set; }

    public string Token { get; set; }

    public IDictionary<string, string> AssemblyKeyByName { get; set; }

    public override string ToString()
    {
        return nameof(License) + ": " + License;
    }

    public static bool operator !=(LoginResponse left, LoginResponse right)
    {
        return !Equals(left, right);
    }

    public static bool operator ==(LoginResponse left, LoginResponse right)
    {
        return Equals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // The hash folds in only the two fields that Equals compares, so equal responses keep
            // equal hashes.
            var result = License != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(License) : 0;
            result = (result * 397) ^ (Token != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Token) : 0);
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

        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((LoginResponse)obj);
    }

    public bool Equals(LoginResponse other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return string.Equals(License, other.License, StringComparison.OrdinalIgnoreCase) && 
               string.Equals(Token, other.Token, StringComparison.OrdinalIgnoreCase);
    }

    public LoginResponse Clone()
    {
        // This is a shallow copy, so the clone shares the same AssemblyKeyByName dictionary
        // instance. A key added through either object shows up in both.
        return (LoginResponse)MemberwiseClone();
    }
}
