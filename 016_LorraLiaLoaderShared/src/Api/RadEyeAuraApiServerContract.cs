/*
 * LoginResult and UpdateRequest are mutable data carriers whose equality, hashing and text form
 * come from their properties. In each type, Equals(object) and Equals(T) route into operator ==,
 * which does the null checks and the field comparison, and != negates it. Clone gives a shallow
 * copy.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using RestEase;

namespace LorraLia.Loader.Shared.Api;

public sealed class LoginResult : IEquatable<LoginResult>
{
    /// <summary>
    /// ServerVersion takes no part in ==, GetHashCode or ToString, so two results that differ only
    /// here compare equal.
    /// </summary>
    public Version ServerVersion { get; set; }
        
    public string License { get; set; }

    public string Token { get; set; }

    public IDictionary<string, string> AssemblyKeyByName { get; set; }

    public override string ToString()
    {
        // The dictionary is printed by its own ToString, which for a standard Dictionary shows its
        // type name, not its entries.
        return $"{nameof(License)}: {License}, {nameof(Token)}: {Token}, {nameof(AssemblyKeyByName)}: {AssemblyKeyByName}";
    }

    public static bool operator !=(LoginResult left, LoginResult right)
    {
        return !(left == right);
    }

    public static bool operator ==(LoginResult left, LoginResult right)
    {
        if (left is null && right is null)
        {
            return true;
        }

        if (left is null || right is null)
        {
            return false;
        }

        return
            string.Equals(left.License, right.License) &&
            string.Equals(left.Token, right.Token) &&
            Equals(left.AssemblyKeyByName, right.AssemblyKeyByName);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(License, Token, AssemblyKeyByName);
    }

    public override bool Equals(object obj)
    {
        return obj is LoginResult other && Equals(other);
    }

    public bool Equals(LoginResult other)
    {
        // Delegates to operator ==; since this is never null here, a null other yields false.
        return other == this;
    }
        
    public LoginResult Clone()
    {
        // MemberwiseClone copies references, so the clone shares the same AssemblyKeyByName
        // dictionary, and changing its entries shows in both objects.
        return (LoginResult)MemberwiseClone();
    }
}

public sealed class UpdateRequest : IEquatable<UpdateRequest>
{
    public string Username { get; set; }

    public string ClientVersion { get; set; }

    public string Content { get; set; }

    public override string ToString()
    {
        return $"{nameof(Username)}: {Username}, {nameof(ClientVersion)}: {ClientVersion}, {nameof(Content)}: {Content}";
    }

    public static bool operator !=(UpdateRequest left, UpdateRequest right)
    {
        return !(left == right);
    }

    public static bool operator ==(UpdateRequest left, UpdateRequest right)
    {
        if (left is null && right is null)
        {
            return true;
        }

        if (left is null || right is null)
        {
            return false;
        }

        // string.Equals is ordinal here, and two nulls in the same property count as equal.
        return
            string.Equals(left.Username, right.Username) &&
            string.Equals(left.ClientVersion, right.ClientVersion) &&
            string.Equals(left.Content, right.Content);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Username, ClientVersion, Content);
    }

    public override bool Equals(object obj)
    {
        return obj is UpdateRequest other && Equals(other);
    }

    public bool Equals(UpdateRequest other)
    {
        return other == this;
    }
        
    public UpdateRequest Clone()
    {
        return (UpdateRequest)MemberwiseClone();
    }
}
