/*
 * Carries a username, client version and content string as one request.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record ContentRequest
    {
        public string Username { get; set; }

        public string ClientVersion { get; set; }

        public string Content { get; set; }
    }
}
