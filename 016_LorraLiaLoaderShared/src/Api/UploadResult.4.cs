/*
 * Holds three strings describing an upload: file name, URL and identifier; two instances are equal
 * when all three match.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record UploadResult
    {
        public string UploadedFileName { get; set; }

        public string Url { get; set; }

        public string Id { get; set; }
    }
}
