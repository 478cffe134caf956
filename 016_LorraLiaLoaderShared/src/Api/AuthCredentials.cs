namespace LorraLia.Loader.Shared.Api
{
    public sealed record AuthCredentials
    {
        public string Username { get; set; }
        public string PasswordHash { get; set; }
    }
    
    public sealed record FeedbackMessage
    {
        public string Username { get; set; }
        public string ClientVersion { get; set; }
        public string Content { get; set; }
    }
}
