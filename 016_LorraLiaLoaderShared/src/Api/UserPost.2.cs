/*
 * Carries a post's user name and content; record equality compares both values.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record UserPost
    {
        public string UserName { get; set; }
        
        public string Content { get; set; }
    }
}
