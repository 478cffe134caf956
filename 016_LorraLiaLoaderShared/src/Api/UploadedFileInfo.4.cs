namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Record equality compares all three properties; settable properties allow filling after
/// construction or via object initializers.
/// </summary>
public sealed record UploadedFileInfo
{
    public string UploadedFileName { get; set; }

    public string Url { get; set; }

    public string Id { get; set; }
}
