/*
 * Pairs a username with a password hash string as one request record.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record CredentialsRequest
    {
        public string Username { get; set; } = default!;

        public string PasswordHash { get; set; } = default!;
    }
}
