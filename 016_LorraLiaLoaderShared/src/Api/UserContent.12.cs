/*
 * Two plain record classes carry a user's named content and an uploaded file's name, URL and id.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record class UserContent
{
    public string UserName { get; set; }
    public string Content { get; set; }
}

/// <summary>
/// As a record, two instances compare equal when all three properties match.
/// </summary>
public sealed record class UploadedFile
{
    public string UploadedFileName { get; set; }
    public string Url { get; set; }
    public string Id { get; set; }
}
