/*
 * Carries a username and password hash; ToString renders only the username, keeping the hash out
 * of its text form.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record Credentials
    {
        public string Username { get; set; }
        
        public string PasswordHash { get; set; }

        public override string ToString()
        {
            return new
            {
                Username
            }.ToString();
        }
    }
}
