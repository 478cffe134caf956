/*
 * S3 credentials (access key and secret key) held in a versioned config record, which the sealed
 * vault config inherits unchanged.
 */
using System;
using TordaLor.Modularity;

namespace LorraLia.Web.Modularity;

public record S3StorageConfig : IPoeEyeConfigVersioned
{
    public string AccessKey { get; set; }
    
    public string SecretKey { get; set; }

    public int Version { get; set; }
}

public sealed record S3VaultConfig : S3StorageConfig
{
}
