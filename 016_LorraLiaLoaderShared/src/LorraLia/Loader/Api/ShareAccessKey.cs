/*
 * Pairs a share identifier with its key string, tagged as fields 1 and 2.
 */
namespace LorraLia.Loader.Api
{
    public sealed class ShareAccessKey
    {
        public const int ShareIdFieldNumber = 1;

        public const int ShareKeyFieldNumber = 2;

        public string ShareId { get; set; }

        public string ShareKey { get; set; }
    }
}
