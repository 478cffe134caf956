/*
 * Plain data record for a login call, carrying a username, password hash, client version, caller
 * IP, machine name, environment text and instance id, all empty by default.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record AuthenticationRequest
{
    public string Username { get; set; } = string.Empty;
    public string PasswordHash { get; set; } = string.Empty;
    public string ClientVersion { get; set; } = string.Empty;
    public string UserIp { get; set; } = string.Empty;
    public string MachineName { get; set; } = String.Empty;
    public string EnvironmentInfo { get; set; } = String.Empty;
    public Guid ApplicationInstanceId { get; set; } = Guid.Empty;
}
