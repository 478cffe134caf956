namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Record equality compares all three strings by value, ordinal and case-sensitive.
/// </summary>
public sealed record ContentRequest
{
    public string Username { get; set; }

    public string ClientVersion { get; set; }

    public string Content { get; set; }
}
