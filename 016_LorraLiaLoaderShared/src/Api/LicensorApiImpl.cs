/*
 * Declares two sealed records with init-only properties: a chat message's user name and text, and
 * an uploaded file's name, URL and id.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record ChatMessage
    {
        public string UserName { get; init; }
        public string Content { get; init; }
    }

    public sealed record UploadedFile
    {
        public string UploadedFileName { get; init; }
        public string Url { get; init; }
        public string Id { get; init; }
    }
}
