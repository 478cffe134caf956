/*
 * Returns the server version, license text, token and a name-to-key string map after a login. It
 * compares by value across these four members and renders as JSON through AsJson. ServerVersion
 * and AssemblyKeyByName are non-nullable but have no initializer.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api;

public sealed class LoginResponse : IEquatable<LoginResponse>
{
    public Version ServerVersion { get; set; }

    public string? License { get; set; }

    public string? Token { get; set; }

    public IDictionary<string, string> AssemblyKeyByName { get; set; }

    public override string ToString() => this.AsJson();

    public static bool operator !=(LoginResponse? left, LoginResponse? right) => !Equals(left, right);

    public static bool operator ==(LoginResponse? left, LoginResponse? right) => Equals(left, right);

    public override int GetHashCode() => HashCode.Combine(ServerVersion, License, Token, AssemblyKeyByName);

    public override bool Equals(object? obj) => obj is LoginResponse other && Equals(other);

    public bool Equals(LoginResponse? value)
    {
        if (ReferenceEquals(null, value)) return false;
        if (ReferenceEquals(this, value)) return true;
        // Version compares its components, while the map goes through object.Equals. A Dictionary
        // therefore matches only the same instance, even when another holds identical entries.
        return Equals(ServerVersion, value.ServerVersion) && string.Equals(License, value.License) && string.Equals(Token, value.Token) && Equals(AssemblyKeyByName, value.AssemblyKeyByName);
    }
}
