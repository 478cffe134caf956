namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Sealed record with settable properties, so equality compares UserName and Content by value.
/// </summary>
public sealed record UserContent
{
    public string UserName { get; set; }

    public string Content { get; set; }
}
