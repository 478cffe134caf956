/*
 * Plain data records for login, the license reply, credentials, content requests and entity ids.
 * Every property is settable, and record equality compares each property's value.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api;

public sealed record class LoginRequest : IEquatable<LoginRequest>
{
    public string Username { get; set; }
    
    public string PasswordHash { get; set; }

    public string ClientVersion { get; set; }
    
    public string UserIp { get; set; }
    
    public string MachineName { get; set; }
    
    public string EnvironmentInfo { get; set; }
    
    public Guid ApplicationInstanceId { get; set; }
}

public sealed record class LicenseResponse : IEquatable<LicenseResponse>
{
    public Version ServerVersion { get; set; }
        
    public string License { get; set; }
        
    public string Token { get; set; }
    
    /// <summary>
    /// Record equality compares this dictionary by reference, so two responses holding equal keys
    /// and values still differ unless they share one dictionary instance.
    /// </summary>
    public IDictionary<string, string> AssemblyKeyByName { get; set; }
}

public sealed record class PasswordCredentials : IEquatable<PasswordCredentials>
{
    public string Username { get; set; }
    
    public string PasswordHash { get; set; }
}

public sealed record class ContentRequest : IEquatable<ContentRequest>
{
    public string Username { get; set; }
    
    public string ClientVersion { get; set; }
    
    public string Content { get; set; }
}

public sealed record class EntityIdentifier : IEquatable<EntityIdentifier>
{
    public string Id { get; set; }
}
