using System.Collections.Generic;
using LorraLia.FileNexus.Scaffolding;
using LorraLia.Loader.Shared.Prism;
using LorraLia.UI.Prism.Modularity;
using LorraLia.Web.Repl.Prism;
using Unity;

namespace LorraLia.UI;

public partial class App
{
    /// <summary>
    /// The parts' own registrations, listed as the module configuration and loaded through it after the core
    /// ones (046 CommonRegistrations, 049 WpfCommonRegistrations).
    /// </summary>
    protected override void RegisterParts(IUnityContainer container)
    {
        var modules = new PrismModulesConfig
        {
            Modules = new List<DiscoveredPrismModuleInfo>
            {
                PrismModuleLoader.Describe<LoaderSharedModule>(),
                PrismModuleLoader.Describe<RegistratorsExtension>(),
                PrismModuleLoader.Describe<ReplExtensions>(),
            }
        };
        new PrismModuleLoader(new ModuleBlacklistManager(null)).LoadModules(container, modules);
    }
}
