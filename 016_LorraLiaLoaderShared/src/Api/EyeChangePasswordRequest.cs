
/*
 * Request record carrying a username and a password hash for a password change.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record EyeChangePasswordRequest
    {
        public string Username { get; set; }
        
        public string PasswordHash { get; set; }
    }
}
