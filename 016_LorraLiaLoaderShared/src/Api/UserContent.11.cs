/*
 * Mutable record pairing a user name with a content string.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record UserContent
    {
        public string UserName { get; set; }

        public string Content { get; set; }
    }
}
