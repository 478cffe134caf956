/*
 * Mutable record pairing a user name with message content; instances compare equal by value.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record UserMessage
{
    public string UserName { get; set; }

    public string Content { get; set; }
}
