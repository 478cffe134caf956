/*
 * Plain holder for an uploaded file's name, URL and identifier, all as unchecked settable strings.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadedFile
    {
        public string UploadedFileName { get; set; }
        public string Url { get; set; }
        public string Id { get; set; }
    }
}
