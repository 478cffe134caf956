using System.Reflection;

namespace LorraLia.Repl.Services;

/// <summary>
/// Namespaces declared by the loaded assemblies, and the assemblies that declare a namespace.
/// </summary>
internal interface ICsharpNamespacesCache
{
    void Clear();

    ISet<string> GetNamespaces(AssemblyName assemblyName);

    IReadOnlySet<Assembly> ResolveAssembliesByNamespace(string @namespace);
}
