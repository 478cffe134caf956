using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Stored sign-in details, holding the hash rather than the password.
    /// </summary>
    [UsedImplicitly]
    public sealed record Credentials
    {
        public string Username { get; set; }
        
        public string PasswordHash { get; set; }
    }
}
