/*
 * Holds a user's name, client version and a content payload.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record ContentRequest
{
    public string Username { get; set; }

    public string ClientVersion { get; set; }

    public string Content { get; set; }
}
