/*
 * Record holding an uploaded file's name, URL and id, compared by value.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record UploadedFileInfo
{
    /// <summary>
    /// The null! initializers only silence nullable warnings, so each property stays null until it
    /// is assigned.
    /// </summary>
    public string UploadedFileName { get; set; } = null!;
    public string Url { get; set; } = null!;
    public string Id { get; set; } = null!;
}
