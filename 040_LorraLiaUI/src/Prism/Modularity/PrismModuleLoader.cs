using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LorraLia.Shared.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;
using Unity.Extension;

namespace LorraLia.UI.Prism.Modularity;

/// <summary>
/// Loads the modules a PrismModulesConfig lists into the container. A module is a container extension
/// (the registrations a part holds) named by its assembly-qualified type name, loaded from ModulePath when
/// one is given. Modules marked IgnoreOnDiscovery and blacklisted ones stay out, and so does a module whose
/// dependency is not loaded; a module is added after the modules it depends on.
/// </summary>
public sealed class PrismModuleLoader
{
    private static readonly IFluentLog Log = typeof(PrismModuleLoader).PrepareLogger();

    private readonly IModuleBlacklistManager blacklistManager;

    public PrismModuleLoader(IModuleBlacklistManager blacklistManager)
    {
        this.blacklistManager = blacklistManager;
    }

    /// <summary>
    /// Describes the container extension T as a module of the configuration.
    /// </summary>
    public static DiscoveredPrismModuleInfo Describe<T>(params string[] dependencies) where T : UnityContainerExtension
    {
        return new DiscoveredPrismModuleInfo
        {
            Name = typeof(T).Name,
            AssemblyQualifiedName = typeof(T).AssemblyQualifiedName,
            Dependencies = dependencies,
            IgnoreOnDiscovery = false,
        };
    }

    /// <summary>
    /// The modules that were added to the container, in the order they were added.
    /// </summary>
    public IReadOnlyList<DiscoveredPrismModuleInfo> LoadModules(IUnityContainer container, PrismModulesConfig config)
    {
        var modules = config.Modules ?? new List<DiscoveredPrismModuleInfo>();
        var byName = modules.ToDictionary(x => x.Name);
        var outcomes = new Dictionary<string, bool>();
        var loaded = new List<DiscoveredPrismModuleInfo>();
        foreach (var module in modules)
        {
            Load(module, byName, outcomes, container, loaded);
        }

        Log.Info($"Loaded {loaded.Count} of {modules.Count} modules: {string.Join(", ", loaded.Select(x => x.Name))}");
        return loaded;
    }

    private bool Load(
        DiscoveredPrismModuleInfo module,
        IReadOnlyDictionary<string, DiscoveredPrismModuleInfo> byName,
        IDictionary<string, bool> outcomes,
        IUnityContainer container,
        ICollection<DiscoveredPrismModuleInfo> loaded)
    {
        if (outcomes.TryGetValue(module.Name, out var outcome))
        {
            return outcome;
        }

        if (module.IgnoreOnDiscovery || blacklistManager.IsBlacklisted(module.Name) || blacklistManager.IsBlacklisted(GetAssemblyName(module)))
        {
            Log.Info($"Module {module.Name} is left out (ignored or blacklisted)");
            outcomes[module.Name] = false;
            return false;
        }

        // Marked as not loaded while its dependencies load, so a dependency cycle leaves the module out.
        outcomes[module.Name] = false;
        foreach (var dependency in module.Dependencies ?? Array.Empty<string>())
        {
            if (!byName.TryGetValue(dependency, out var dependencyModule) || !Load(dependencyModule, byName, outcomes, container, loaded))
            {
                Log.Warn($"Module {module.Name} is left out: its dependency {dependency} is not loaded");
                return false;
            }
        }

        if (!string.IsNullOrEmpty(module.ModulePath))
        {
            Assembly.LoadFrom(module.ModulePath);
        }

        var moduleType = Type.GetType(module.AssemblyQualifiedName, throwOnError: true);
        Log.Info($"Loading module {module.Name} ({moduleType})");
        container.AddExtension((UnityContainerExtension) Activator.CreateInstance(moduleType));
        outcomes[module.Name] = true;
        loaded.Add(module);
        return true;
    }

    private static string GetAssemblyName(DiscoveredPrismModuleInfo module)
    {
        var parts = module.AssemblyQualifiedName?.Split(',');
        return parts is { Length: > 1 } ? parts[1].Trim() : null;
    }
}
