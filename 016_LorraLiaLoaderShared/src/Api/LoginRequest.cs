using System;

namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Equality covers every property, so two logins differing only in instance id are unequal.
/// </summary>
public sealed record LoginRequest
{
    public string Username { get; set; }

    public string PasswordHash { get; set; }

    public string ClientVersion { get; set; }

    public string UserIp { get; set; }

    public string MachineName { get; set; }

    public string EnvironmentInfo { get; set; }

    /// <summary>
    /// Left unset, this is Guid.Empty rather than null.
    /// </summary>
    public Guid ApplicationInstanceId { get; set; }
}
