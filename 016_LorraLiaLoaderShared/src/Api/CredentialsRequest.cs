namespace LorraLia.Loader.Shared.Api
{
    public sealed record CredentialsRequest
    {
        /// <summary>
        /// Same credential pair as in LoginRequest, without the client details.
        /// </summary>
        public string Username { get; set; }
        
        public string PasswordHash { get; set; }
    }
}
