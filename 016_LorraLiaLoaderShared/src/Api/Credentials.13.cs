namespace LorraLia.Loader.Shared.Api
{
    public sealed record Credentials
    {
        public string Username { get; set; }

        public string PasswordHash { get; set; }
    }
}
