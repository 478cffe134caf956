/*
 * Describes one discovered module by its name, type name, path, dependency names and whether
 * discovery should skip it; of these, only ModulePath is optional.
 */
namespace LorraLia.UI.Prism.Modularity;

public readonly record struct DiscoveredPrismModuleInfo
{
    public string ModulePath { get; init; }

    public required string[] Dependencies { get; init; }

    public required string Name { get; init; }

    public required string AssemblyQualifiedName { get; init; }

    public required bool IgnoreOnDiscovery { get; init; }
}
