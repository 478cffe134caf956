/*
 * Pairs a user name with comment text; equality compares both strings by value.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record UserComment
    {
        public string UserName { get; set; }
        public string Content { get; set; }
    }
}
