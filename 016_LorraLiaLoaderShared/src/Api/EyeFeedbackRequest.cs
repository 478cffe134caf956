
/*
 * Request record pairing a username and client version with free-text feedback content.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record EyeFeedbackRequest
    {
        public string Username { get; set; }

        public string ClientVersion { get; set; }

        public string Content { get; set; }
    }
}
