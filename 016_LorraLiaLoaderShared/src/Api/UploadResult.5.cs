/*
 * Record carrying an uploaded file's name, URL and Id, compared by value.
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
