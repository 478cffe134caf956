/*
 * Mutable record of three strings; `null!` only silences nullability warnings, so unset properties
 * hold null.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record UploadedFileInfo
{
    public string UploadedFileName { get; set; } = null!;

    public string Url { get; set; } = null!;

    public string Id { get; set; } = null!;
}
