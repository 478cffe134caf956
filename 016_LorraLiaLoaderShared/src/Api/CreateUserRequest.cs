/*
 * Pairs a username with a password hash for a user-creation request.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record CreateUserRequest
    {
        public string Username { get; set; }
        public string PasswordHash { get; set; }
    }
}
