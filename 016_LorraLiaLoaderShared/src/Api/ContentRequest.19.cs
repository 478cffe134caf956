/*
 * Record carrying a username, client version string and content, all settable after construction.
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
