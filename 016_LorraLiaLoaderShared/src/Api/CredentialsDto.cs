/*
 * Record pairing a username with a password hash, both empty by default.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record CredentialsDto
{
    public string Username { get; set; } = string.Empty;
    public string PasswordHash { get; set; } = string.Empty;
}
