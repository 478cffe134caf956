/*
 * Wires the S3 vault or S3 storage into the binary resource system. Each method queues a container
 * callback that runs with a realm container: it resolves the materialization service from the
 * outer Unity container, registers a registrator resolved from the realm container, and returns a
 * disposable that unregisters it. Each method then adds RegistratorsExtension to the Unity
 * container.
 */
using System;
using System.IO;
using System.Reactive.Disposables;
using Amazon.S3;
using Microsoft.Extensions.DependencyInjection;
using LorraLia.FileNexus.Services;
using LorraLia.Web.Modularity;
using TordaLor.Modularity;
using TordaLor.Prism;
using Unity;

namespace LorraLia.FileNexus.Scaffolding;

public static class ServiceCollectionExtensions
{
    public static void AddLorraLiaS3Vault(this IServiceCollection services, IUnityContainer container)
    {
        services.AddBinaryResourceContainer(realmContainer =>
        {
            var storageManager = container.Resolve<BinaryResourceMaterializationService>();
            // Registration happens when the callback runs, not when this extension method is
            // called.
            storageManager.RegisterStorage(realmContainer.Resolve<S3VaultRegistrator>());
            // S3VaultRegistrator is resolved again at disposal rather than reusing the instance
            // registered above.
            return Disposable.Create(() => storageManager.UnregisterStorage(realmContainer.Resolve<S3VaultRegistrator>()));
        });
        
        container.AddNewExtension<RegistratorsExtension>();
    }
    
    public static void AddLorraLiaS3Storage(this IServiceCollection services, IUnityContainer container, bool requireCredentials = true)
    {
        services.AddBinaryResourceContainer(realmContainer =>
        {
            var storageManager = container.Resolve<BinaryResourceMaterializationService>();
            // Resolved before the credential check, so a failing check stops the setup with
            // nothing registered yet.
            var registrator = realmContainer.Resolve<S3StorageRegistrator>();
            
            // Validate credentials if required
            if (requireCredentials)
            {
                var configProvider = container.Resolve<IConfigProvider<S3StorageConfig>>();
                var config = configProvider.ActualConfig;
                if (config is null || string.IsNullOrWhiteSpace(config.AccessKey) || string.IsNullOrWhiteSpace(config.SecretKey))
                {
                    throw new ApplicationException("S3 storage credentials are not configured. Please configure AccessKey and SecretKey in storage settings.");
                }
            }
            
            storageManager.RegisterStorage(registrator);
            // The closure captures the same instance registered above, so disposal unregisters
            // exactly that one.
            return Disposable.Create(() => storageManager.UnregisterStorage(registrator));
        });
        
        container.AddNewExtension<RegistratorsExtension>();
    }
}
