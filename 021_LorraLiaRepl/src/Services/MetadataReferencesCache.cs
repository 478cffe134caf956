/*
 * Builds and caches Roslyn metadata references for assemblies, keyed by assembly name with the
 * shared name comparer. A reference comes either from a loaded Assembly object or, for a bare
 * name, from MetadataReferencesFactory using the load context of the executing assembly. For a
 * list of assemblies it returns references for the assemblies themselves plus their direct
 * references, one level deep. As a MetadataReferenceResolver it resolves nothing and compares by
 * identity.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using LorraLia.Repl.Scaffolding;
using Microsoft.CodeAnalysis;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Services;

internal sealed class MetadataReferencesCache : MetadataReferenceResolver, IMetadataReferencesCache
{
    private static readonly IFluentLog Log = typeof(MetadataReferencesCache).PrepareLogger();

    /// <summary>
    /// Values may be null: a name that ResolveOrDefault could not resolve is cached as null and is
    /// not retried there.
    /// </summary>
    private readonly ConcurrentDictionary<AssemblyName, MetadataReference?> metadataReferenceByAssemblyName = new(ReplHelper.AssemblyNameComparer);
    /// <summary>
    /// Memoizes GetReferencedAssemblies for each assembly name.
    /// </summary>
    private readonly ConcurrentDictionary<AssemblyName, AssemblyName[]> referencesByAssembly = new(ReplHelper.AssemblyNameComparer);

    private static readonly Lazy<MetadataReferencesCache> InstanceSupplier = new(() => new MetadataReferencesCache());
    internal static MetadataReferencesCache Instance => InstanceSupplier.Value;
    
    private readonly AssemblyLoadContext assemblyLoadContext;
    
    public MetadataReferencesCache(AssemblyLoadContext assemblyLoadContext)
    {
        this.assemblyLoadContext = assemblyLoadContext;
    }

    public MetadataReferencesCache() : this(ResolveAssemblyLoadContext())
    {
    }

    private static AssemblyLoadContext ResolveAssemblyLoadContext()
    {
        // GetLoadContext returns null for an assembly that no load context loaded, and then the
        // default context is used.
        var resultAssemblyLoadContext = AssemblyLoadContext.GetLoadContext(Assembly.GetExecutingAssembly());
        if (resultAssemblyLoadContext == null)
        {
            Log.Debug("Using default ALC");
            return AssemblyLoadContext.Default;
        }
        
        Log.Debug($"Using executing assembly ALC: {resultAssemblyLoadContext}");
        return resultAssemblyLoadContext;
    }
    
    public bool TryGet(AssemblyName assemblyName, out MetadataReference? metadataReference)
    {
        return metadataReferenceByAssemblyName.TryGetValue(assemblyName, out metadataReference);
    }
    
    public MetadataReference? ResolveOrDefault(AssemblyName assemblyName)
    {
        return metadataReferenceByAssemblyName.GetOrAdd(assemblyName, a => MetadataReferencesFactory.ResolveMetadataOrDefaultByAssembly(assemblyLoadContext, a));
    }

    public MetadataReference Resolve(Assembly assembly)
    {
        var assemblyName = assembly.GetName();
        // A cached null entry does not stop creation here; a reference built from the Assembly
        // object replaces it.
        if (metadataReferenceByAssemblyName.TryGetValue(assemblyName, out var cachedReference) && cachedReference is not null)
        {
            return cachedReference;
        }

        var result = MetadataReferencesFactory.CreateMetadataReference(assembly);
        metadataReferenceByAssemblyName[assemblyName] = result;
        return result;
    }

    public IReadOnlyList<MetadataReference> Resolve(IReadOnlyList<Assembly> assemblies)
    {
        var sw = ValueStopwatch.StartNew();
        // Concat enumerates this sequence first, so each listed assembly is cached by name before
        // its referenced names are looked up through ResolveOrDefault.
        var resolvedReferences = assemblies.Select(Resolve);
        // Only the direct references of the listed assemblies are added, not their own references
        // in turn. Names that resolve to null are filtered out below.
        var resolvedReferencesFromAssemblyNames = assemblies
            .SelectMany(GetAssemblyNamesWithReferences)
            .Distinct(ReplHelper.AssemblyNameComparer)
            .Select(ResolveOrDefault);
        var result = resolvedReferences.Concat(resolvedReferencesFromAssemblyNames).Where(x => x != null).ToArray();
        Log.Debug($"Resolved metadata references({result.Length}) for assemblies({assemblies.Count}) in {sw.ElapsedMilliseconds:F0}ms");
        return result;
    }

    public override bool ResolveMissingAssemblies => false;

    /// <summary>
    /// MetadataReferenceResolver makes equality abstract; here it is identity, so two instances
    /// never compare equal.
    /// </summary>
    public override bool Equals(object other) => ReferenceEquals(this, other);

    public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

    public override ImmutableArray<PortableExecutableReference> ResolveReference(
        string reference,
        string? baseFilePath,
        MetadataReferenceProperties properties)
    {
        return ImmutableArray<PortableExecutableReference>.Empty;
    }

    public override PortableExecutableReference? ResolveMissingAssembly(
        MetadataReference definition,
        AssemblyIdentity referenceIdentity)
    {
        return null;
    }
    
    private AssemblyName[] GetAssemblyNamesWithReferences(Assembly assembly)
    {
        return referencesByAssembly.GetOrAdd(assembly.GetName(), _ => assembly.GetReferencedAssemblies());
    }
}
