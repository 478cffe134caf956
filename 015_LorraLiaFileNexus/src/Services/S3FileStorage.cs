/*
 * Stores binary resources as objects in one S3 bucket, each keyed by its Uri's AbsolutePath. Save
 * and OpenWrite first call TryToRetrieveHead: if the result's ChecksumCRC32 equals that same path,
 * the upload is skipped; otherwise the object is put with the path as its ChecksumCRC32 value.
 * Load buffers a whole object in memory, while OpenRead passes the response stream to a
 * ResourceStreamHandle. Every failure is rethrown as ApplicationException with the bucket and key
 * in the message. A Uri is supported when its host matches the bucket name via EqualsIgnoreCase.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.FileNexus.Services;

public sealed partial class S3FileStorage : IS3FileStorage
{
    public string BucketName { get; }
    
    public async Task<Uri> Save(BinaryResourceRef resourceRef)
    {
        // The key keeps the leading slash; e.g. a Uri whose host is the bucket and whose path is
        // /ab12 gives the key "/ab12".
        var filename = resourceRef.Id.AbsolutePath;
        // Used only in log and error text.
        var s3Uri = $"S3Unknown/{BucketName}/{filename}";
        log.Debug($"Saving resource `{resourceRef}` to {s3Uri}");
        try
        {
            var existed = await TryToRetrieveHead(filename);
            if (existed is not null)
            {
                // A match means this path was stored earlier, so the upload is skipped; any other
                // value only logs and then falls through to overwrite the object.
                if (existed.ChecksumCRC32 == resourceRef.Id.AbsolutePath)
                {
                    log.Debug($"Resource `{resourceRef}` already present in {s3Uri}, will skip saving");
                    return resourceRef.Id;
                }
                log.Debug($"S3 storage already contains different resource with path `{filename}`, previous: {existed.ChecksumCRC32}, current: {resourceRef.Id}");
            }
            
            // Uploads the whole in-memory buffer through a new MemoryStream, with the path string
            // passed as the CRC32 checksum value.
            var putRequest = new PutObjectRequest
            {
                BucketName = BucketName,
                Key = filename,
                InputStream = new MemoryStream(resourceRef.Value),
                ChecksumCRC32 = resourceRef.Id.AbsolutePath,
            };
            var putResponse = await s3ClientManager.PutObjectAsync(putRequest);
        }
        catch (Exception e)
        {
            // Any failure, including the head lookup, surfaces as ApplicationException with the
            // original as its inner exception.
            throw new ApplicationException($"Failed to import resource `{resourceRef}` to {s3Uri}", e);
        }
        
        log.Info($"Successfully saved resource `{resourceRef}` to {s3Uri}");
        return resourceRef.Id;
    }

    public async Task<Uri> OpenWrite(Stream content, BinaryResourceRef metadata, CancellationToken ct = default)
    {
        var filename = metadata.Id.AbsolutePath;
        var s3Uri = $"S3Unknown/{BucketName}/{filename}";
        log.Debug($"Opening write stream for resource `{metadata}` to {s3Uri}");
        
        try
        {
            // Same skip rule as Save: an equal ChecksumCRC32 returns without reading the content
            // stream.
            var existed = await TryToRetrieveHead(filename);
            if (existed is not null)
            {
                if (existed.ChecksumCRC32 == metadata.Id.AbsolutePath)
                {
                    log.Debug($"Resource `{metadata}` already present in {s3Uri}, will skip saving");
                    return metadata.Id;
                }
                log.Debug($"S3 storage already contains different resource with path `{filename}`, previous: {existed.ChecksumCRC32}, current: {metadata.Id}");
            }
            
            var putRequest = new PutObjectRequest
            {
                BucketName = BucketName,
                Key = filename,
                InputStream = content,
                ChecksumCRC32 = metadata.Id.AbsolutePath,
                DisablePayloadSigning = true
            };
            
            // Cancellation through ct is caught below and also surfaces as ApplicationException.
            await s3ClientManager.PutObjectAsync(putRequest, ct);
        }
        catch (Exception e)
        {
            throw new ApplicationException($"Failed to save resource `{metadata}` to {s3Uri}", e);
        }
        
        log.Info($"Successfully saved resource `{metadata}` to {s3Uri}");
        return metadata.Id;
    }

    public async Task<BinaryResourceRef> Load(Uri resourceUri)
    {
        var filename = resourceUri.AbsolutePath;
        var s3Uri = $"S3Unknown/{BucketName}/{filename}";
        log.Debug($"Loading resource `{resourceUri}` from {s3Uri}");
        try
        {
            var getRequest = new GetObjectRequest
            {
                BucketName = BucketName,
                Key = filename
            };
            var resource = await s3ClientManager.GetObjectAsync(getRequest);
            
            using var ms = new MemoryStream();
            // The entire object is copied into memory, so object size bounds the memory used.
            await resource.ResponseStream.CopyToAsync(ms);
            var buffer = ms.ToArray();
            
            log.Info($"Successfully loaded {resourceUri} from {s3Uri} | {resourceUri}");
            return new BinaryResourceRef(resourceUri, buffer);
        }
        catch (Exception e)
        {
            throw new ApplicationException($"Failed to load resource {resourceUri} to {s3Uri}", e);
        }
    }
    
    public async Task<ResourceStreamHandle> OpenRead(Uri resourceUri, CancellationToken ct = default)
    {
        var filename = resourceUri.AbsolutePath;
        var s3Uri = $"S3Unknown/{BucketName}/{filename}";
        var resource = new BinaryResourceRef(resourceUri);
        log.Debug($"Opening read stream for resource `{resourceUri}` from {s3Uri}");
        
        try
        {
            var getRequest = new GetObjectRequest
            {
                BucketName = BucketName,
                Key = filename
            };
            
            // The response stream is not buffered; disposing the returned handle closes it.
            var response = await s3ClientManager.GetObjectAsync(getRequest, ct);
            var handle = new ResourceStreamHandle(response.ResponseStream, resource);
            
            log.Info($"Successfully opened read stream for {resourceUri} from {s3Uri}");
            return handle;
        }
        catch (Exception e)
        {
            // Unlike the local storage, a missing object is reported as ApplicationException
            // rather than FileNotFoundException.
            throw new ApplicationException($"Failed to open read stream for resource {resourceUri} from {s3Uri}", e);
        }
    }

    public bool IsSupported(Uri resourceUri)
    {
        // Only the host is checked: any scheme or path whose host equals the bucket name
        // qualifies.
        return resourceUri.Host.EqualsIgnoreCase(BucketName);
    }

    public bool IsSupported(BinaryResourceRef resourceRef)
    {
        return IsSupported(resourceRef.Id);
    }

}
