using System.IO;
using LorraLia.Repl.Internal;
using LorraLia.Repl.Nuget;
using LorraLia.Repl.Roslyn;
using LorraLia.Repl.Scaffolding;
using LorraLia.Repl.Services;
using Microsoft.CodeAnalysis;
using Microsoft.Extensions.DependencyInjection;
using Unity;
using Unity.Lifetime;

namespace LorraLia.Repl.Scaffolding;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the script engine in the container: scripts (IAuraScript, made through IFactory with AuraScriptArgs),
    /// the NuGet resolvers (the shared one keeps its packages under the user's application data) and the references
    /// resolver, and Roslyn's code fix and refactoring providers (read once) for the script editor's code actions.
    /// </summary>
    public static void AddRepl(this IServiceCollection services, IUnityContainer container)
    {
        container
            .RegisterInstance<IMetadataReferencesCache>(MetadataReferencesCache.Instance)
            .RegisterFactory<ICsharpReferencesResolver>(_ => CsharpReferencesResolver.Instance, new ContainerControlledLifetimeManager())
            .RegisterType<IAuraScriptWorkspaceStateSerializer, AuraScriptWorkspaceStateSerializer>(new ContainerControlledLifetimeManager())
            .RegisterType<ICustomNuGetResolver, NuGetResolver>()
            .RegisterFactory<INuGetResolver>(_ => new NuGetResolver(new NuGetResolverArgs
            {
                NugetDataDirectory = ICustomNuGetResolver.GetNugetDirectory(AppDataDirectory),
                NugetCache = ICustomNuGetResolver.GetNugetCacheDirectory(AppDataDirectory),
            }), new ContainerControlledLifetimeManager())
            .RegisterType<ICodeFixProviderRepository, CodeFixProviderRepository>(new ContainerControlledLifetimeManager())
            .RegisterType<IAuraScript, AuraScript>();
    }

    private static string AppDataDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LorraLia");
}
