/*
 * Immutable sealed record pairing a user name with post content, compared by value.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record UserPost(string UserName, string Content);
}
