using PropertyChanged;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record Credentials
    {
        public string Username { get; set; }

        /// <summary>
        /// Must match the hashing used for LoginRequest.PasswordHash so the same user gets the same
        /// value.
        /// </summary>
        public string PasswordHash { get; set; }
    }

    public sealed record ContentRequest
    {
        public string Username { get; set; }

        public string ClientVersion { get; set; }

        public string Content { get; set; }
    }

    /// <summary>
    /// Tells the PropertyChanged weaver to skip this record, so its setters raise no change
    /// notifications.
    /// </summary>
    [DoNotNotify]
    public sealed record ItemIdRequest
    {
        public string Id { get; set; }
    }
}
