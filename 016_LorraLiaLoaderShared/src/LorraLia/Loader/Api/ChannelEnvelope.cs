/*
 * Pairs a channel identifier with one chat message, each with a numeric field tag.
 */
namespace LorraLia.Loader.Api
{
    public sealed class ChannelEnvelope
    {
        public const int ChannelIdFieldNumber = 1;

        public const int MessageFieldNumber = 2;

        public string ChannelId { get; set; }

        public ChatMessage Message { get; set; }
    }
}
