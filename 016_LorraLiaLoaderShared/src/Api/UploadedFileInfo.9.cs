/*
 * Holds an uploaded file's name, URL and id; record equality compares all three.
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
