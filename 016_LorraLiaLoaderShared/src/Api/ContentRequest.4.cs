namespace LorraLia.Loader.Shared.Api
{
    public sealed record ContentRequest
    {
        public string Username { get; set; }
        
        /// <summary>
        /// Kept as a string here, while headers carry the version as a Version.
        /// </summary>
        public string ClientVersion { get; set; }
        
        public string Content { get; set; }
    }
}
