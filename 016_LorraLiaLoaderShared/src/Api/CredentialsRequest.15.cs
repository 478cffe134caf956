namespace LorraLia.Loader.Shared.Api;

public sealed record CredentialsRequest
{
    public string Username { get; set; }
    
    public string PasswordHash { get; set; }
}
