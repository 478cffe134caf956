using System;
using System.Collections;
using System.Collections.Generic;
using TordaLor;

namespace LorraLia.Loader.Shared.Api;

public sealed record LoginRequest
{
    /// <summary>
    /// The default! initialisers only silence nullable warnings; every string here stays null until
    /// the sender or deserializer sets it, and nothing checks that.
    /// </summary>
    public string Username { get; set; } = default!;

    public string PasswordHash { get; set; } = default!;

    public string ClientVersion { get; set; } = default!;

    public string UserIp { get; set; } = default!;

    public string MachineName { get; set; } = default!;

    public string EnvironmentInfo { get; set; } = default!;
}

public sealed record LicenseResponse
{
    /// <summary>
    /// System.Version, so a serializer must support that type.
    /// </summary>
    public Version ServerVersion { get; set; } = default!;

    public string License { get; set; } = default!;

    public string Token { get; set; } = default!;

    /// <summary>
    /// Record equality compares this dictionary by reference, so two replies with identical keys
    /// are unequal unless they share the same instance.
    /// </summary>
    public IDictionary<string, string> AssemblyKeyByName { get; set; } = default!;
}

public sealed record Credentials
{
    public string Username { get; set; } = default!;
    public string PasswordHash { get; set; } = default!;
}

public sealed record ClientReport
{
    public string Username { get; set; } = default!;

    public string ClientVersion { get; set; } = default!;

    public string Content { get; set; } = default!;
}

public sealed record IdRequest
{
    public string Id { get; set; } = default!;
}

public sealed record UserMessage
{
    public string UserName { get; set; } = default!;

    public string Content { get; set; } = default!;
}
