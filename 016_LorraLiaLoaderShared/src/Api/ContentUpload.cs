/*
 * Carries uploaded content with the sending user's name and client version.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record ContentUpload
    {
        public string Username { get; set; } = default!;
        public string ClientVersion { get; set; } = default!;
        public string Content { get; set; } = default!;
    }
}
