/*
 * Carries a user name, a client version and a content string in one request record.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record ClientContentRequest
{
    public string Username { get; set; }
    public string ClientVersion { get; set; }
    public string Content { get; set; }
}
