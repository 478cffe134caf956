/*
 * Registers a module in a Prism catalog by its type. Its name, assembly-qualified type string and
 * assembly location are all taken from TModule, and the created ModuleInfo is returned.
 */
using System.Collections.ObjectModel;
using Prism.Modularity;

namespace LorraLia.Shared.Scaffolding;

public static class ModuleCatalogExtensions
{
    public static ModuleInfo AddModuleByType<TModule>(this IModuleCatalog moduleCatalog, InitializationMode initializationMode = InitializationMode.OnDemand, Collection<string>? dependsOn = null)
        where TModule : IModule
    {
        var type = typeof(TModule);
        var moduleInfo = new ModuleInfo {
            ModuleName = type.Name,
            ModuleType = type.AssemblyQualifiedName,
            Ref = type.Assembly.CodeBase,
            InitializationMode = initializationMode,
        };

        // A null or empty dependsOn leaves DependsOn untouched, since null?.Count > 0 evaluates to
        // false.
        if (dependsOn?.Count > 0)
        {
            ((IList<string>) moduleInfo.DependsOn).AddRange((IEnumerable<string>) dependsOn);
        }

        moduleCatalog.AddModule(moduleInfo);
        return moduleInfo;
    }
}
