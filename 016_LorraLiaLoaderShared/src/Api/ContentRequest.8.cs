using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api;

[PublicAPI]
public sealed record ContentRequest
{
    /// <summary>
    /// Every field is nullable, so the receiver must handle any of them being absent.
    /// </summary>
    public string? Username { get; set; }

    public string? ClientVersion { get; set; }

    public string? Content { get; set; }
}
