using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api;

[PublicAPI]
public sealed record CredentialsRequest
{
    /// <summary>
    /// Both nullable, so either may be left out of a credential change.
    /// </summary>
    public string? Username { get; set; }

    public string? PasswordHash { get; set; }
}
