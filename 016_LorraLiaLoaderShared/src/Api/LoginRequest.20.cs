/*
 * Login request record with the username, password hash and client details: version, IP, machine
 * name, environment text and a per-instance Guid. As a record, two requests with equal values
 * compare equal.
 */
using LorraLia.Loader.Shared.Scaffolding;
using TordaLor.Utilities;

namespace LorraLia.Loader.Shared.Api;

public sealed record LoginRequest
{
    public string Username { get; set; }

    public string PasswordHash { get; set; }
        
    public string ClientVersion { get; set; }

    public string UserIp { get; set; }

    public string MachineName { get; set; }
    
    public string EnvironmentInfo { get; set; }

    public System.Guid ApplicationInstanceId { get; set; }

}
