/*
 * Pairs a user name with message text; as a record, two instances are equal when both strings
 * match.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record UserMessage
    {
        public string UserName { get; set; }
        
        public string Content { get; set; }
    }
}
