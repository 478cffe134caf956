/*
 * Sealed record, so results with equal UploadedFileName, Url and Id compare equal.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record UploadResult {
    public string UploadedFileName { get; set; }
    public string Url { get; set; } 
    public string Id { get; set; }
}
