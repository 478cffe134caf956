namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Records compare by value, so two payloads with equal UserName and Content are equal; setters
/// allow changing fields after construction.
/// </summary>
public sealed record UserPayload
{
    public string? UserName { get; set; }
    public string? Content { get; set; }
}
