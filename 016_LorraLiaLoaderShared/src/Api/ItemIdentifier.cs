namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Two identifiers are equal when their Id strings match exactly, including case.
/// </summary>
public sealed record ItemIdentifier
{
    public string Id { get; set; }
}
