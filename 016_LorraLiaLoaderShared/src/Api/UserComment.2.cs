/*
 * Holds a comment's user name and text, compared by value.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record UserComment
    {
        public string UserName { get; set; }

        public string Content { get; set; }
    }
}
