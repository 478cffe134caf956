/*
 * Holds an uploaded file's name, URL and id; records compare equal when all three strings match.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record UploadedFileInfo
    {
        public string UploadedFileName { get; set; }
        public string Url { get; set; }
        public string Id { get; set; }
    }
}
