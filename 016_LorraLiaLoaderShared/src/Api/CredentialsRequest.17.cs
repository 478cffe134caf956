/*
 * Pairs a user name with a password hash as a credentials request.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record CredentialsRequest
{
    public string Username { get; set; }
    public string PasswordHash { get; set; }
}
