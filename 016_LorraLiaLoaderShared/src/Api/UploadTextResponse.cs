/*
 * Sealed record holding three settable strings: uploaded file name, URL and id.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record UploadTextResponse 
    {
        public string UploadedFileName { get; set; }
        public string Url { get; set; }
        public string Id { get; set; }
    }
}
