/*
 * Holds three mutable strings; record equality compares all three by value.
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
