/*
 * Cache of compiler metadata references, looked up by AssemblyName or built from loaded
 * assemblies.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Microsoft.CodeAnalysis;

namespace LorraLia.Repl.Services;

public interface IMetadataReferencesCache
{
    bool TryGet(AssemblyName assemblyName, out MetadataReference metadataReference);

    /// <summary>
    /// Non-throwing lookup; compare the bool-returning TryGet.
    /// </summary>
    MetadataReference ResolveOrDefault(AssemblyName assemblyName);
    
    MetadataReference Resolve(Assembly assembly);
    
    IReadOnlyList<MetadataReference> Resolve(IReadOnlyList<Assembly> assemblies);
}
