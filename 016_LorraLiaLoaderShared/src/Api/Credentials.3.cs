using System;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Api;

public sealed record Credentials : IEquatable<Credentials>
{
    public string Username { get; set; }

    public string PasswordHash { get; set; }

    public override string ToString()
    {
        // The password hash appears in this text.
        return $"{nameof(Username)}: {Username}, {nameof(PasswordHash)}: {PasswordHash}";
    }
}
