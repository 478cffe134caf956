/*
 * Holds a username and password hash; equality compares both values.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record LoginCredentials
    {
        public string Username { get; set; }

        public string PasswordHash { get; set; }
    }
}
