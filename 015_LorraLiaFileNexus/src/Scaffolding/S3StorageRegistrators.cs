using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.S3;
using LorraLia.FileNexus.Services;
using LorraLia.Web.Modularity;
using TordaLor.Modularity;
using Unity;
using Unity.Extension;
using Unity.Lifetime;

namespace LorraLia.FileNexus.Scaffolding;

/// <summary>
/// Storage registered for one configured S3 bucket; the client is built from the config on first
/// use, so credentials set after start-up are picked up.
/// </summary>
public abstract class S3StorageRegistratorBase<TConfig> : IResourceRefStorage
    where TConfig : S3StorageConfig, new()
{
    private readonly Lazy<S3FileStorage> storage;

    protected S3StorageRegistratorBase(IConfigProvider<TConfig> configProvider, string bucketName)
    {
        storage = new Lazy<S3FileStorage>(() =>
        {
            var config = configProvider.ActualConfig;
            var client = new AmazonS3Client(new BasicAWSCredentials(config?.AccessKey, config?.SecretKey), new AmazonS3Config());
            return new S3FileStorage(client, bucketName);
        }, LazyThreadSafetyMode.ExecutionAndPublication);
        BucketName = bucketName;
    }

    public string BucketName { get; }

    public Task<Uri> Save(BinaryResourceRef resourceRef) => storage.Value.Save(resourceRef);

    public Task<Uri> OpenWrite(Stream content, BinaryResourceRef metadata, CancellationToken ct = default) => storage.Value.OpenWrite(content, metadata, ct);

    public Task<BinaryResourceRef> Load(Uri resourceUri) => storage.Value.Load(resourceUri);

    public Task<ResourceStreamHandle> OpenRead(Uri resourceUri, CancellationToken ct = default) => storage.Value.OpenRead(resourceUri, ct);

    /// <summary>
    /// Answers from the bucket name alone, without creating the client.
    /// </summary>
    public bool IsSupported(Uri resourceUri) => string.Equals(resourceUri.Host, BucketName, StringComparison.OrdinalIgnoreCase);

    public bool IsSupported(BinaryResourceRef resourceRef) => IsSupported(resourceRef.Id);
}

/// <summary>
/// The plain storage bucket, configured by S3StorageConfig.
/// </summary>
public sealed class S3StorageRegistrator : S3StorageRegistratorBase<S3StorageConfig>
{
    public S3StorageRegistrator(IConfigProvider<S3StorageConfig> configProvider) : base(configProvider, WellKnownStorages.Storage)
    {
    }
}

/// <summary>
/// The vault bucket, configured by S3VaultConfig.
/// </summary>
public sealed class S3VaultRegistrator : S3StorageRegistratorBase<S3VaultConfig>
{
    public S3VaultRegistrator(IConfigProvider<S3VaultConfig> configProvider) : base(configProvider, WellKnownStorages.Vault)
    {
    }
}

/// <summary>
/// Makes the storage registry (also the resource materialization service) and both registrators container-wide
/// singletons, so a realm container resolves the same registrator at registration and at unregistration.
/// </summary>
public sealed class RegistratorsExtension : UnityContainerExtension
{
    protected override void Initialize()
    {
        Container.RegisterType<BinaryResourceMaterializationService>(new ContainerControlledLifetimeManager());
        Container.RegisterFactory<IResourceRefStorageRegistrator>(x => x.Resolve<BinaryResourceMaterializationService>());
        Container.RegisterFactory<IResourceRefStorageRepository>(x => x.Resolve<BinaryResourceMaterializationService>());
        Container.RegisterFactory<IResourceRefMaterializationService>(x => x.Resolve<BinaryResourceMaterializationService>());
        Container.RegisterType<S3StorageRegistrator>(new ContainerControlledLifetimeManager());
        Container.RegisterType<S3VaultRegistrator>(new ContainerControlledLifetimeManager());
    }
}
