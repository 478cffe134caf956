/*
 * Bundles what a login sends: credentials, client version, the user's IP, machine name and
 * environment details, and an instance Guid.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed record LoginRequest
{
    public string Username { get; set; }
        
    public string PasswordHash { get; set; }
    
    public string ClientVersion { get; set; }
    
    public string UserIp { get; set; }
    
    public string MachineName { get; set; }
    
    public string EnvironmentInfo { get; set; }
    
    public Guid ApplicationInstanceId { get; set; }
}
