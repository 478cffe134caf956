/*
 * Plain data records for a user's message and an uploaded file, compared by their property values.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record UserMessage
    {
        public string UserName { get; set; }

        public string Content { get; set; }
    }

    /// <summary>
    /// Two instances with equal UploadedFileName, Url and Id compare equal, even when they are
    /// separate objects.
    /// </summary>
    public sealed record UploadedFile
    {
        public string UploadedFileName { get; set; }

        public string Url { get; set; }

        public string Id { get; set; }
    }
}
