using System;
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Every string field is nullable, so a request may be sent partly filled.
/// </summary>
[PublicAPI]
public sealed record LoginRequest
{
    /// <summary>
    /// UserName
    /// </summary>
    public string? Username { get; set; }
        
    public string? PasswordHash { get; set; }
        
    /// <summary>
    /// Client Version
    /// </summary>
    public string? ClientVersion { get; set; }
        
    /// <summary>
    /// IP
    /// </summary>
    public string? UserIp { get; set; }
        
    /// <summary>
    /// Machine Name
    /// </summary>
    public string? MachineName { get; set; }

    /// <summary>
    /// EnvironmentInfo
    /// </summary>
    public string? EnvironmentInfo { get; set; }
        
    /// <summary>
    /// Non-nullable, so it stays Guid.Empty unless set.
    /// </summary>
    public Guid ApplicationInstanceId { get; set; }
}
