/*
 * Bundles report Content with the sender's username and client version; ToString shows only those
 * two fields, not the content.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed record ReportRequest
    {
        public string Username { get; set; }

        public string ClientVersion { get; set; }
        
        public string Content { get; set; }

        public override string ToString()
        {
            return new
            {
                Username,
                ClientVersion
            }.ToString();
        }
    }
}
