namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// All three members are nullable and settable, so callers must check each for null before use.
/// </summary>
public sealed record UploadResult
{
    public string? UploadedFileName { get; set; }
    public string? Url { get; set; }
    public string? Id { get; set; }
}
