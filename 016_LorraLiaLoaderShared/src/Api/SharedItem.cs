using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api
{
    [UsedImplicitly]
    public sealed record SharedItem
    {
        /// <summary>
        /// Spelled UserName here, unlike Username in the request records.
        /// </summary>
        public string UserName { get; set; }
        
        public string Content { get; set; }
    }
}
