/*
 * Plain holder that pairs a user name with message content, both as unchecked settable strings.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed class ChatMessage
    {
        public string UserName { get; set; }
        public string Content { get; set; }
    }
}
