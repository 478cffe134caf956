/*
 * Pairs a user name with message content as two plain settable strings.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed class UserMessage
    {
        public string UserName {get;set;}

        public string Content {get;set;}
    }
}
