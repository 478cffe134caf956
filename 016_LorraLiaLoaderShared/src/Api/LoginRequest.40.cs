/*
 * Serializable login payload: credentials plus the client's version, IP, machine name, environment
 * details and a per-instance Guid, all of which must be set when the object is created.
 */
namespace LorraLia.Loader.Shared.Api;

using System;
using JetBrains.Annotations;

[PublicAPI]
[Serializable]
public sealed record LoginRequest
{
    public required string Username { get; set; }
    
    public required string PasswordHash { get; set; }
    
    public required string ClientVersion { get; set; }

    public required string UserIp { get; set; }

    public required string MachineName { get; set; }

    public required string EnvironmentInfo { get; set; }

    public required Guid ApplicationInstanceId { get; set; }
}
