using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Compares by value, so two requests with equal user name and content are equal.
/// </summary>
public sealed record AuthApiSubmitCrashRequest
{
    public string UserName { get; set; }
    public string Content { get; set; }
    /// <summary>
    /// Replaces the record's generated member listing with the indented JSON of DumpToTextRaw.
    /// </summary>
    public override string ToString() => this.DumpToTextRaw();
}
