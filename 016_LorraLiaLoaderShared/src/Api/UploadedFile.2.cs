/*
 * Sealed record describing an uploaded file by name, Url and Id; instances compare by value.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record UploadedFile
    {
        public string UploadedFileName { get; set; }
        public string Url { get; set; }
        public string Id { get; set; }
    }
}
