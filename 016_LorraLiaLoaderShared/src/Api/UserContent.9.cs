/*
 * Pairs a user name with that user's content string.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record UserContent
    {
        public string UserName { get; set; } = default!;
        public string Content { get; set; } = default!;
    }
}
