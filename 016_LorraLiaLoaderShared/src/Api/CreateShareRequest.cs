/*
 * Bundles a username, client version string and content into one mutable request record.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record CreateShareRequest
    {
        public string Username { get; set; }
        public string ClientVersion { get; set; }
        public string Content { get; set; }
    }
}
