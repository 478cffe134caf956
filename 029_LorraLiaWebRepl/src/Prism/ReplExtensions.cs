/*
 * Registers the REPL services with a Unity container when this extension is added. Each resolve
 * gets a new project, while the weaver and the name generator are shared singletons. The cache and
 * the resolver come from their static instances.
 */
using LorraLia.Web.Repl.Services;
using LorraLia.Web.Repl.Weavers;
using Unity;
using Unity.Extension;
using Unity.Injection;

namespace LorraLia.Web.Repl.Prism;

public sealed class ReplExtensions : UnityContainerExtension
{
    protected override void Initialize()
    {
        Container.RegisterType<IReplProject, ReplProject>()
            .RegisterSingleton<IAddNotifyPropertyChangedAssemblyWeaver, AddNotifyPropertyChangedAssemblyWeaver>()
            .RegisterSingleton<IProjectCoolNameGenerator, ProjectCoolNameGenerator>()
            .RegisterFactory<IMetadataReferencesCache>(_ => IMetadataReferencesCache.Instance)
            .RegisterFactory<ICsharpReferencesResolver>(_ => ICsharpReferencesResolver.Instance);
    }
}
