using TordaLor.Caching;
using TordaLor.Modularity;
using TordaLor.Services;
using Unity;
using Unity.Extension;
using Unity.Lifetime;

namespace TordaLor.Prism;

/// <summary>
/// Registers the core services of TordaLor in a container: the factories behind IFactory and
/// INamedFactory of every arity, the clock, the random number generator, the config serializer and the core services.
/// </summary>
public sealed class CommonRegistrations : UnityContainerExtension
{
    protected override void Initialize()
    {
        Container
            .RegisterType(typeof(IFactory<>), typeof(ContainerFactory<>))
            .RegisterType(typeof(INamedFactory<>), typeof(ContainerFactory<>))
            .RegisterType(typeof(ICachingProxyFactory<>), typeof(ContainerFactory<>))
            .RegisterType(typeof(IFactory<,>), typeof(ContainerFactory<,>))
            .RegisterType(typeof(INamedFactory<,>), typeof(ContainerFactory<,>))
            .RegisterType(typeof(IFactory<,,>), typeof(ContainerFactory<,,>))
            .RegisterType(typeof(INamedFactory<,,>), typeof(ContainerFactory<,,>))
            .RegisterType(typeof(IFactory<,,,>), typeof(ContainerFactory<,,,>))
            .RegisterType(typeof(INamedFactory<,,,>), typeof(ContainerFactory<,,,>))
            .RegisterType(typeof(IFactory<,,,,>), typeof(ContainerFactory<,,,,>))
            .RegisterType(typeof(IFactory<,,,,,>), typeof(ContainerFactory<,,,,,>));

        Container
            .RegisterInstance(SystemClock.Instance)
            .RegisterInstance(ThreadSafeRandomGenerator.Instance)
            .RegisterType<IConfigSerializer, JsonConfigSerializer>(new ContainerControlledLifetimeManager())
            .RegisterFactory<IAssemblyTracker>(_ => IAssemblyTracker.Instance)
            .RegisterType<IUniqueIdGenerator, UniqueIdGenerator>(new ContainerControlledLifetimeManager())
            .RegisterType<IComparisonService, ComparisonService>(new ContainerControlledLifetimeManager())
            .RegisterType<IFolderCleanerService, FolderCleanerService>(new ContainerControlledLifetimeManager());
    }
}
