/*
 * Record sending a username, client version and arbitrary content text, all empty by default.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record VersionedContentRequest
{
    public string Username { get; set; } = string.Empty;
    public string ClientVersion { get; set; } = string.Empty;
    public string Content { get; set; } = string.Empty;
}
