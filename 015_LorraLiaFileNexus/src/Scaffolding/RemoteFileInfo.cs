/*
 * Two mutable records: one describes a remote file by name, URI, size and optional modification
 * time; the other carries S3 credentials, an endpoint URI and a bucket name.
 */
using System;

namespace LorraLia.FileNexus.Scaffolding;

public sealed record RemoteFileInfo
{
    public string FileName { get; set; }
    
    public string Uri { get; set; }
    
    public long Size { get; set; }
    
    public DateTime? LastModified { get; set; }
}

public sealed record S3FileClientArguments
{
    public string AccessKey { get; set; }
    
    public string SecretKey { get; set; }
    
    public string Uri { get; set; }
    
    public string BucketName { get; set; }
}
