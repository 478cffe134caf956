using System.Net;
using System.Threading.Tasks;
using Amazon.S3;
using Amazon.S3.Model;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.FileNexus.Services;

/// <summary>
/// Resource storage in one S3 bucket; resource URIs name the bucket as their host and the object
/// key as their path.
/// </summary>
public interface IS3FileStorage : IResourceRefStorage
{
    string BucketName { get; }
}

public sealed partial class S3FileStorage
{
    private static readonly IFluentLog log = typeof(S3FileStorage).PrepareLogger();

    private readonly IAmazonS3 s3ClientManager;

    public S3FileStorage(IAmazonS3 s3Client, string bucketName)
    {
        s3ClientManager = s3Client;
        BucketName = bucketName;
    }

    /// <summary>
    /// Metadata of the stored object, or null when the bucket has no object under that key.
    /// </summary>
    private async Task<GetObjectMetadataResponse> TryToRetrieveHead(string key)
    {
        try
        {
            return await s3ClientManager.GetObjectMetadataAsync(new GetObjectMetadataRequest
            {
                BucketName = BucketName,
                Key = key,
                ChecksumMode = ChecksumMode.ENABLED,
            });
        }
        catch (AmazonS3Exception e) when (e.StatusCode == HttpStatusCode.NotFound)
        {
            return null;
        }
    }
}
