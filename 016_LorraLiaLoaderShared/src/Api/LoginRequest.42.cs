/*
 * Gathers what a login sends: username, password hash, client version, user IP, machine name,
 * environment details and an application-instance identifier.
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
