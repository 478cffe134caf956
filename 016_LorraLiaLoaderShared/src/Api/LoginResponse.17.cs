/*
 * Holds what a login returns: server version, license text, token and a map from assembly names to
 * keys. Equality and hashing look only at AssemblyKeyByName and compare it by reference. Two
 * responses built around the same dictionary instance are equal whatever their other fields, while
 * equal contents in separate dictionaries are not.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api;

public sealed class LoginResponse : IEquatable <LoginResponse>
{
    public Version ServerVersion { get; set; }

    public string License { get; set; }
    
    public string Token { get; set; }

    public IDictionary<string, string> AssemblyKeyByName { get; set; }

    public override string ToString()
    {
        // Prints the runtime type name and License, e.g. "[LoginResponse(License abc)]".
        return string.Format("[{0}(License {1})]", GetType().Name, License);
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
            // Uses the dictionary's reference-based hash times 397, or 0 when it is null,
            // consistent with the reference comparison in Equals.
            return ((AssemblyKeyByName != null ? AssemblyKeyByName.GetHashCode() * 397 : 0));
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

        return Equals((LoginResponse) obj);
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

        return AssemblyKeyByName == other.AssemblyKeyByName;
    }

    /// <summary>
    /// Shallow copy: the clone shares the same dictionary and Version objects as the original.
    /// </summary>
    public LoginResponse CloneLoginResponse()
    {
        return new LoginResponse
        {
            ServerVersion = ServerVersion,
            License = License,
            Token = Token,
            AssemblyKeyByName = AssemblyKeyByName
        };
    }
}
