/*
 * Pairs a user name with message text; record equality compares both strings.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record UserMessage
    {
        public string UserName { get; set; }
        public string Content { get; set; }
    }
}
