/*
 * Ties a piece of content to the name of a user.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record UserContentMessage
{
    public string UserName { get; set; }

    public string Content { get; set; }
}
