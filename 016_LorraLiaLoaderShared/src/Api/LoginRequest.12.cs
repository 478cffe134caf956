using System;
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api;

[PublicAPI]
public sealed record LoginRequest
{
    public string Username { get; set; }

    public string PasswordHash { get; set; }

    public string ClientVersion { get; set; }

    public string UserIp { get; set; }

    public string MachineName { get; set; }

    public string EnvironmentInfo { get; set; }

    /// <summary>
    /// A Guid value type, so an omitted value arrives as Guid.Empty rather than null.
    /// </summary>
    public Guid ApplicationInstanceId { get; set; }
}
