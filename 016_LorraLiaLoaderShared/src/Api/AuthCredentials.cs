namespace LorraLia.Loader.Shared.Api
{
    public sealed record AuthCredentials
    {
        public string Username { get; set; }
        public string PasswordHash { get; set; }
    }
    
}
