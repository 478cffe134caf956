/*
 * Sealed record pairing a user name with message content; properties stay settable after creation.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record UserMessage
    {
        public string UserName { get; set; }
        public string Content { get; set; }
    }
}
