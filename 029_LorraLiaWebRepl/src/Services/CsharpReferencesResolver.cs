/*
 * Finds which assemblies define the namespaces a C# script imports and turns them into Roslyn
 * metadata references. Using directives are parsed from the code. Each namespace is matched
 * against the types of every assembly loaded in the AppDomain. When nothing matches, dot-separated
 * prefixes are tried as assembly names to load, and the scan runs again. Two thread-safe caches
 * hold namespace sets per assembly and assemblies per namespace, the latter written under a lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using JetBrains.Annotations;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.Web.Repl.Services;

internal sealed class CsharpReferencesResolver : DisposableReactiveObject, ICsharpReferencesResolver
{
    private static readonly IFluentLog Log = typeof(CsharpReferencesResolver).PrepareLogger();

    /// <summary>
    /// Two names match when they are the same object or share the simple Name; version, culture and
    /// public key are ignored, so assemblies differing only in version share one cache entry.
    /// </summary>
    private static readonly IEqualityComparer<AssemblyName> AssemblyNameComparer = new LambdaEqualityComparer<AssemblyName>((first, second) => ReferenceEquals(first, second) || string.Equals(first?.Name, second?.Name));
    /// <summary>
    /// Namespace sets per assembly, kept for the lifetime of this object, including empty sets from
    /// assemblies whose types failed to load.
    /// </summary>
    private readonly ConcurrentDictionary<AssemblyName, ISet<string>> assemblyToNamespace = new(AssemblyNameComparer);
    /// <summary>
    /// Only non-empty results are stored here, so a namespace that found nothing is searched again
    /// on every call.
    /// </summary>
    private readonly ConcurrentDictionary<string, IReadOnlyList<Assembly>> namespaceToAssembly = new(); 
    private readonly CSharpParseOptions parseOptions = new(LanguageVersion.Preview, DocumentationMode.Parse);

    public CsharpReferencesResolver()
    {
    }

    public ISet<string> GetNamespaces(Assembly assembly)
    {
        return assemblyToNamespace.GetOrAdd(assembly.GetName(), _ => ResolveNamespaces(assembly));
    }

    [ItemNotNull]
    public IReadOnlyList<MetadataReference> ResolveMetadataByNamespace(IEnumerable<string> namespaces)
    {
        // Goes through the shared Instance rather than this object, so the shared caches are
        // filled; an assembly reached through several namespaces is kept once per simple name, the
        // first one seen.
        var assemblies = namespaces
            .Select(ICsharpReferencesResolver.Instance.ResolveAssembliesByNamespace)
            .SelectMany(x => x)
            .DistinctBy(x => x.GetName(), AssemblyNameComparer)
            .ToArray();
        return IMetadataReferencesCache.Instance.Resolve(assemblies);
    }

    [ItemNotNull]
    public IReadOnlyList<Assembly> ResolveAssembliesByNamespace(string @namespace)
    {
        // Lock-free fast path; the check is repeated inside the lock because another thread may
        // have stored the entry while this one waited.
        if (namespaceToAssembly.TryGetValue(@namespace, out var alreadyKnown))
        {
            return alreadyKnown;
        }
        
        lock (namespaceToAssembly)
        {
            if (namespaceToAssembly.TryGetValue(@namespace, out alreadyKnown))
            {
                return alreadyKnown;
            }
            
            var namespacesToAdd = FindLoadedAssemblyByNamespace(@namespace);
            if (namespacesToAdd.IsEmpty())
            {
                Log.Warn(() => $"Failed to find assembly for namespace {@namespace}, it could be not loaded yet, attempting to load");
                // Tries growing prefixes as assembly simple names, e.g. "A.B.C" tries "A", then
                // "A.B", then "A.B.C".
                var parts = @namespace.SplitTrim(".");

                var tempSb = new StringBuilder();
                var newAssemblies = new List<Assembly>();
                foreach (var part in parts)
                {
                    if (tempSb.Length > 0)
                    {
                        tempSb.Append('.');
                    }
                    tempSb.Append(part);
                    var namespacePart = tempSb.ToString();
                    // A prefix already cached counts as found without loading anything and still
                    // triggers the rescan below.
                    if (namespaceToAssembly.TryGetValue(namespacePart, out var alreadyKnownPart))
                    {
                        newAssemblies.AddRange(alreadyKnownPart);
                        continue;
                    }
                    
                    if (TryToLoadAssembly(namespacePart, out var loadedAssembly))
                    {
                        Log.Info($"Loaded assembly by name {namespacePart}: {loadedAssembly}");
                        newAssemblies.Add(loadedAssembly);
                        var partAssemblies = FindLoadedAssemblyByNamespace(namespacePart);
                        if (partAssemblies.Any())
                        {
                            namespaceToAssembly[namespacePart] = partAssemblies;
                        }
                    }
                    else
                    {
                        // Failed prefixes are not cached, so later lookups retry loading them.
                    }
                }

                // newAssemblies only decides whether to rescan; the returned list comes from a
                // fresh AppDomain scan, which now includes anything just loaded.
                if (newAssemblies.Any())
                {
                    namespacesToAdd = FindLoadedAssemblyByNamespace(@namespace);
                }
            }
            
            if (namespacesToAdd.Any())
            {
                Log.Info(() => $"Resolved assemblies for namespace {@namespace}:\n\t{namespacesToAdd.DumpToTable("\n\t")}");
                namespaceToAssembly[@namespace] = namespacesToAdd;
            }
            else
            {
                Log.Warn(() => $"Failed to find assembly for namespace {@namespace}");
            }
            return namespacesToAdd;
        }
    }

    public IReadOnlyList<string> ResolveNamespacesFromCode(string scriptCode)
    {
        var namespaces = new HashSet<string>();
        // Syntax errors do not throw here, so directives are still collected from code that does
        // not compile; the preview language version lets the newest syntax parse.
        var tree = CSharpSyntaxTree.ParseText(scriptCode, parseOptions);
        // The descendant search also finds using directives inside namespace blocks; a using
        // static directive yields a type name rather than a namespace.
        foreach (var usingDirective in tree.GetRoot().DescendantNodes().OfType<UsingDirectiveSyntax>())
        {
            namespaces.Add(usingDirective.Name.GetText().ToString());
        }

        return namespaces.ToArray();
    }

    [ItemNotNull]
    public IReadOnlyList<Assembly> ResolveAssembliesFromCode(string scriptCode)
    {
        var namespaces = ResolveNamespacesFromCode(scriptCode);
        return namespaces
            .SelectMany(ResolveAssembliesByNamespace)
            .Distinct()
            .ToArray();
    }

    public IReadOnlyList<Assembly> FindLoadedAssemblyByNamespace(string @namespace)
    {
        // Sees only assemblies loaded at this moment; each GetNamespaces call also fills the
        // per-assembly cache as a side effect.
        var assemblies = AppDomain.CurrentDomain.GetAssemblies();
        var result = assemblies
            .Select(assembly => new
            {
                assembly, 
                namespaces = GetNamespaces(assembly)
            })
            .Where(b => b.namespaces.Contains(@namespace))
            .Select(x => x.assembly);

        var resultArray = result.ToHashSet().ToArray();
        return resultArray;
    }

    [return: System.Diagnostics.CodeAnalysis.NotNull]
    private static ISet<string> ResolveNamespaces(Assembly assembly)
    {
        try
        {
            var assemblyTypes = assembly.GetTypes()
                .Select(assemblyType => new { assemblyType, typeNamespace = assemblyType.Namespace })
                .Select(b => b.typeNamespace);
            return assemblyTypes.ToHashSet();
        }
        catch (Exception e)
        {
            Log.Warn($"Failed to load namespaces of assembly {assembly}", e);
            return new HashSet<string>();
        }
    }

    /// <summary>
    /// Treats the text as an assembly simple name; every exception is logged at debug level and
    /// reported as false with a null assembly.
    /// </summary>
    private static bool TryToLoadAssembly(string assemblyName, out Assembly assembly)
    {
        try
        {
            assembly = Assembly.Load(new AssemblyName(assemblyName));
            
            return true;
        }
        catch (System.IO.FileNotFoundException)
        {
            Log.Debug($"Failed to load assembly {assemblyName} - not found");
        }
        catch (BadImageFormatException)
        {
            Log.Debug($"Failed to load assembly {assemblyName} - incompatible image format");
        }
        catch (System.IO.FileLoadException)
        {
            Log.Debug($"Failed to load assembly {assemblyName} - something is wrong with the file");
        }
        catch (Exception ex)
        {
            Log.Debug($"Failed to load assembly {assemblyName}", ex);
        }
        
        assembly = default;
        return false;
    }
}
