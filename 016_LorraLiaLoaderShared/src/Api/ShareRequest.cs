using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api
{
    [UsedImplicitly]
    public sealed record ShareRequest
    {
        public string Username { get; set; }
        
        public string ClientVersion { get; set; }
        
        /// <summary>
        /// Sent as-is and returned unchanged in SharedItem.Content.
        /// </summary>
        public string Content { get; set; }
    }
}
