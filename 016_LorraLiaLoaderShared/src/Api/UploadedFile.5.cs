/*
 * Mutable record holding a file's name, URL and identifier; instances compare equal by value.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record UploadedFile
{
    public string UploadedFileName { get; set; }

    public string Url { get; set; }

    public string Id { get; set; }
}
