namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Record equality compares Username and PasswordHash by value, ordinal and case-sensitive.
/// </summary>
public sealed record SessionRequest
{
    public string Username { get; set; }

    public string PasswordHash { get; set; }
}
