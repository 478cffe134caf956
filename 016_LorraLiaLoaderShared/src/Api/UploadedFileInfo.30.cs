/*
 * Holds the name, URL and identifier reported for one uploaded file.
 */
using RestEase;

namespace LorraLia.Loader.Shared.Api;

public sealed record UploadedFileInfo
{
    public string UploadedFileName { get; set; }
    public string Url { get; set; }
    public string Id { get; set; }
}
