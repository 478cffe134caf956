using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Reply to a crash submission; equality compares file name, url and id.
/// </summary>
public sealed record AuthApiSubmitCrashResponse
{
    public string UploadedFileName { get; set; }
    public string Url { get; set; }
    public string Id { get; set; }
    /// <summary>
    /// Overrides the generated record ToString with the indented JSON of DumpToTextRaw.
    /// </summary>
    public override string ToString() => this.DumpToTextRaw();
}
