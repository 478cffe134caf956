/*
 * Carries a username, a client version string and a content string as one request record.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record ContentRequest
    {
        public string Username { get; set; } = default!;

        public string ClientVersion { get; set; } = default!;

        public string Content { get; set; } = default!;
    }
}
