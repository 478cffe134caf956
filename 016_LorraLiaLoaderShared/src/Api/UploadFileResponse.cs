/*
 * Carries an uploaded file's name, URL and id as settable strings.
 */
namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Record equality compares all three properties by value.
    /// </summary>
    public sealed record UploadFileResponse
    {
        public string UploadedFileName { get; set; }

        public string Url { get; set; }
        public string Id { get; set; }
    }
}
