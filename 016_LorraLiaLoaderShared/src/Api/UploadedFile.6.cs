/*
 * Carries an uploaded file's name, URL and id; record equality compares all three values.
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
