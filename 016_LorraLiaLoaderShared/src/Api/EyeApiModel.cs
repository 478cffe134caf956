using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Only members marked DataMember take part in data-contract serialization.
/// </summary>
[DataContract(Namespace = "urn:lorralia-api")]
public sealed record LoginRequest
{
    [DataMember]
    public string Username { get; set; }

    /// <summary>
    /// Serialized under the name "Password" while the property holds a hash.
    /// </summary>
    [DataMember(Name = "Password")]
    public string PasswordHash { get; set; }

    [DataMember]
    public string ClientVersion { get; set; }

    [DataMember]
    public string UserIp { get; set; }

    /// <summary>
    /// Not a DataMember, so data-contract serialization leaves it out.
    /// </summary>
    public string MachineName { get; set; }
        
    /// <summary>
    /// Not a DataMember, so data-contract serialization leaves it out.
    /// </summary>
    public string EnvironmentInfo { get; set; }

    [DataMember]
    public Guid ApplicationInstanceId { get; set; }
}

[DataContract(Namespace = "urn:lorralia-api")]
public sealed record LicenseResponse
{
    [DataMember]
    public Version ServerVersion { get; set; }
    
    [DataMember]
    public string License { get; set; }

    [DataMember]
    public string Token { get; set; }
    
    /// <summary>
    /// Property name says it maps an assembly name to a key; the shown code neither fills nor reads
    /// it.
    /// </summary>
    [DataMember]
    public IDictionary<string, string> AssemblyKeyByName { get; set; }
}

[DataContract(Namespace = "urn:lorralia-api")]
public sealed record LoginCredentials
{
    [DataMember]
    public string Username { get; set; }
    
    /// <summary>
    /// Serialized as "Password", the same name LoginRequest uses for its hash.
    /// </summary>
    [DataMember(Name = "Password")]
    public string PasswordHash { get; set; }
}

[DataContract(Namespace = "urn:lorralia-api")]
public sealed record ContentRequest
{
    [DataMember]
    public string Username { get; set; }

    [DataMember]
    public string ClientVersion { get; set; }
    
    [DataMember]
    public string Content { get; set; }
}

[DataContract(Namespace = "urn:lorralia-api")]
public sealed record ItemReference
{
    [DataMember]
    public string Id { get; set; }
}

[DataContract(Namespace = "urn:lorralia-api")]
public sealed record UserContentMessage
{
    [DataMember]
    public string UserName { get; set; }
    
    [DataMember]
    public string Content { get; set; }
}
