/*
 * Sealed record holding a chat message's sender name and text content.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record ChatMessage
    {
        public string UserName { get; set; }
        public string Content { get; set; }
    }
}
