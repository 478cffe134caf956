/*
 * Mutable record pairing username and client version with a content string.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record ContentUploadRequest
    {
        public string Username { get; set; }

        public string ClientVersion { get; set; }

        public string Content { get; set; }
    }
}
