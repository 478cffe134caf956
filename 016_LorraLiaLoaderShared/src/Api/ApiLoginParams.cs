/*
 * Sealed records that carry data for login, activation and content exchanges: a login request with
 * user, password hash, client and machine details and an instance id; an activation response with
 * server version, license, token and a per-assembly key map; and smaller shapes for credentials,
 * content, an id and a user message. Record equality compares each property with its default
 * comparer.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api;

public sealed record LoginRequest
{
    public String Username { get; set; }
    public String PasswordHash { get; set; }
    public String ClientVersion { get; set; }
    public String UserIp { get; set; }
    public String MachineName { get; set; }
    public String EnvironmentInfo { get; set; }
    public System.Guid ApplicationInstanceId { get; set; }
}

public sealed record ActivationResponse
{
    public System.Version ServerVersion { get; set; }
    public String License { get; set; }
    public String Token { get; set; }
    public IDictionary<string, string> AssemblyKeyByName { get; set; }
}

public sealed record Credentials
{
    public String Username { get; set; }
    public String PasswordHash { get; set; }
}

public sealed record ContentRequest
{
    public String Username { get; set; }
    public String ClientVersion { get; set; }
    public String Content { get; set; }
}

public sealed record EntityId
{
    public String Id { get; set; }
}

public sealed record UserMessage
{
    public String UserName { get; set; }
    public String Content { get; set; }
}
