/*
 * Unity container extension that registers the loader's shared logging and license-security
 * services, each as one shared instance per container.
 */
using LorraLia.Loader.Shared.Scaffolding;
using LorraLia.Loader.Shared.Security;
using Unity;
using Unity.Extension;

namespace LorraLia.Loader.Shared.Prism;

public sealed class LoaderSharedModule : UnityContainerExtension
{
    protected override void Initialize()
    {
        // CheckingNullLoggerFactory takes an ILoggerProvider in its constructor, so the container
        // supplies the IeLogFactory singleton registered on the next line.
        Container.RegisterSingleton<Microsoft.Extensions.Logging.ILoggerFactory, CheckingNullLoggerFactory>()
            .RegisterSingleton<Microsoft.Extensions.Logging.ILoggerProvider, IeLogFactory>()
            .RegisterSingleton<ILicenseKeyEncryption, LicenseKeyEncryption>()
            .RegisterSingleton<ILicenseUniqueIdGenerator, LicenseUniqueIdGenerator>()
            .RegisterSingleton<IHashService, HashService>();
    }
}
