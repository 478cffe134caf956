/*
 * Answers assembly-name lookups by asking several metadata reference caches in turn. It also acts
 * as a Roslyn MetadataReferenceResolver that never resolves anything itself.
 */
using System.Collections.Immutable;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.CodeAnalysis;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Services;

internal sealed class ComplexMetadataReferencesCache : MetadataReferenceResolver
{
    private readonly IMetadataReferencesCache[] referencesCaches;
        
    public ComplexMetadataReferencesCache(params IMetadataReferencesCache[] referencesCaches)
    {
        this.referencesCaches = referencesCaches;
    }

    /// <summary>
    /// With this false, Roslyn does not call ResolveMissingAssembly for unresolved references.
    /// </summary>
    public override bool ResolveMissingAssemblies => false;

    /// <summary>
    /// Equality is by identity, so two instances are never equal, even when they hold the same
    /// caches.
    /// </summary>
    public override bool Equals(object? other) => ReferenceEquals(this, other);

    public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

    public override ImmutableArray<PortableExecutableReference> ResolveReference(
        string reference,
        string? baseFilePath,
        MetadataReferenceProperties properties)
    {
        // Every reference string gets an empty result, so nothing is resolved by path or name
        // through this resolver.
        return ImmutableArray<PortableExecutableReference>.Empty;
    }

    public override PortableExecutableReference? ResolveMissingAssembly(
        MetadataReference definition,
        AssemblyIdentity referenceIdentity)
    {
        return null;
    }

    /// <summary>
    /// Caches are asked in constructor order, and the first one that reports a hit decides the
    /// result, even if the reference it yields is null. With no caches or no hit, the result is
    /// false with a null reference.
    /// </summary>
    public bool TryGet(AssemblyName assemblyName, out MetadataReference? metadataReference)
    {
        foreach (var metadataReferencesCache in referencesCaches)
        {
            if (metadataReferencesCache.TryGet(assemblyName, out var cachedReference))
            {
                metadataReference = cachedReference;
                return true;
            }
        }
            
        metadataReference = default;
        return false;
    }
}
