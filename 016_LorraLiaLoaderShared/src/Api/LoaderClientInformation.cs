using System;
using System.Collections.Generic;
namespace LorraLia.Loader.Shared.Api;
public sealed record LoginRequest
{
    public string Username { get; set; }
    public string PasswordHash { get; set; }
    public string ClientVersion { get; set; }
    public string UserIp { get; set; }
    public string MachineName { get; set; }
    public string EnvironmentInfo { get; set; }
    /// <summary>
    /// An unset Guid stays Guid.Empty, so every instance that never assigns this shares the same
    /// value.
    /// </summary>
    public Guid ApplicationInstanceId { get; set; }
}
public sealed record LicenseResponse
{
    public Version ServerVersion { get; set; }
    public string License { get; set; }
    public string Token { get; set; }
    /// <summary>
    /// Record equality compares this dictionary by reference, so two replies with equal contents
    /// still compare unequal.
    /// </summary>
    public IDictionary<string, string> AssemblyKeyByName { get; set; }
}
public sealed record CredentialsRequest
{
    public string Username { get; set; }
    public string PasswordHash { get; set; }
}
public sealed record ContentRequest
{
    public string Username { get; set; }
    public string ClientVersion { get; set; }
    public string Content { get; set; }
}
public sealed record IdentifierRequest
{
    public string Id { get; set; }
}
