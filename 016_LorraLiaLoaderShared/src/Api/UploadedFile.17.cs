/*
 * Holds an uploaded file's name, URL and id, compared by value.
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
