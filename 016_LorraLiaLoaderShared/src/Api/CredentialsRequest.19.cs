namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Represents credentials for user in a protocol-agnostic way
    /// </summary>
    public sealed record CredentialsRequest
    {
        /// <summary>
        /// Carries a password hash, not the plain password.
        /// </summary>
        public string Username { get; set; } = default!;
        public string PasswordHash { get; set; } = default!;
    }
}
