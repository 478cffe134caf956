using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api;

[PublicAPI]
public sealed record IdentifierRequest
{
    /// <summary>
    /// Not nullable-annotated, yet nothing here stops it arriving null.
    /// </summary>
    public string Id { get; set; }
}
