/*
 * Holds only a channel identifier, numbered as field 1.
 */
namespace LorraLia.Loader.Api
{
    public sealed class ChannelQuery
    {
        public const int ChannelIdFieldNumber = 1;

        public string ChannelId { get; set; }
    }
}
