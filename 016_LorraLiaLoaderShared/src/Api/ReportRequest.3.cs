/*
 * Carries free-text report content tagged with the sender's username and client version.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record ReportRequest
{
    public string Username { get; set; }
    
    public string ClientVersion { get; set; }
    
    public string Content { get; set; }
}
