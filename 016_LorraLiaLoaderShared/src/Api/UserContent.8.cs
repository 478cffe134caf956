/*
 * Pairs a user name with a content string as one record.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record UserContent
{
    public string UserName { get; set; }
    
    public string Content { get; set; }
}
