using System;
using System.Collections.Generic;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Record equality compares every property, including the password hash.
/// </summary>
public sealed record ClientInfo : IEquatable<ClientInfo>
{
    public string Username { get; set; }

    public string PasswordHash { get; set; }

    public string ClientVersion { get; set; }

    public string UserIp { get; set; }

    public string MachineName { get; set; }

    public string EnvironmentInfo { get; set; }

    public Guid ApplicationInstanceId { get; set; }

    public override string ToString()
    {
        // The password hash is masked, so logging this text does not log the hash.
        // ClientVersion is not included.
        return $"{nameof(Username)}: {Username}, {nameof(MachineName)}: {MachineName}, {nameof(EnvironmentInfo)}: {EnvironmentInfo}, {nameof(UserIp)}: {UserIp}, {nameof(ApplicationInstanceId)}: {ApplicationInstanceId}, {nameof(PasswordHash)}: ***";
    }
}
