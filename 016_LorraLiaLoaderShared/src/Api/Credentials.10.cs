/*
 * Pairs a username with a password hash in a single record.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record Credentials
    {
        public string Username { get; set; }
        
        public string PasswordHash { get; set; }
    }
}
