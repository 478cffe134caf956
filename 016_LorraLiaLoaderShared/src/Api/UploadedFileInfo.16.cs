/*
 * Sealed record holding an uploaded file's name, URL and id, with value-based equality.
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
