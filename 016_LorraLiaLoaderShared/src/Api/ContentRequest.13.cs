namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Request carrying the user name, the client version and a content string.
    /// </summary>
    public sealed record ContentRequest
    {
        public string Username { get; set; }
        public string ClientVersion { get; set; }
        public string Content { get; set; }
    }
}
