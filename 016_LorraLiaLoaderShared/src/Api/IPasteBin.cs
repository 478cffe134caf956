/*
 * Two sealed records with settable properties hold an uploaded file's name, URL and id, and a
 * user's post text.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record UploadedFile
{
    public string UploadedFileName { get; set; }

    public string Url { get; set; }

    public string Id { get; set; }
}

public sealed record UserPost
{
    public string UserName { get; set; }

    public string Content { get; set; }
}
