namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Username and password hash only, without client details.
    /// </summary>
    public sealed record CredentialsRequest
    {
        public string Username { get; set; }
        public string PasswordHash { get; set; }
    }
}
