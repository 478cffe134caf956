/*
 * Immutable record pairing a user name with post content, compared by value.
 */
using JetBrains.Annotations;
namespace LorraLia.Loader.Shared.Api
{
    [PublicAPI]
    public sealed record UserPost(string UserName, string Content);
}
