/*
 * Registers the shared logging, cipher and hashing services in a Unity container as singletons, so
 * each interface resolves to one instance per container. ProviderLoggerFactory's constructor
 * receives the Log4NetLoggerProvider registered here.
 */
using LorraLia.Loader.Shared.Scaffolding;
using LorraLia.Loader.Shared.Security;
using Microsoft.Extensions.Logging;
using TordaLor.Scaffolding;
using Unity;
using Unity.Extension;

namespace LorraLia.Loader.Shared.Prism;

public sealed class SharedServicesExtension : UnityContainerExtension
{
    protected override void Initialize()
    {
        base.Container.RegisterSingleton<ILoggerFactory, ProviderLoggerFactory>().RegisterSingleton<ILoggerProvider, Log4NetLoggerProvider>().RegisterSingleton<IKeyedCipher, AesCryptor>()
            .RegisterSingleton<IHasher, Sha512Hasher>();
    }
}
