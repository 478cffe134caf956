/*
 * Builds Roslyn metadata references for loaded assemblies and caches them in static dictionaries
 * keyed by simple assembly name, so every instance shares one cache. Resolve returns references
 * for the given assemblies plus their direct dependencies, loaded by name. A reference is built
 * from the assembly file on disk, with its XML docs if present, or else from the runtime's
 * in-memory metadata. As a resolver it declines string references and missing assemblies.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.IO;
using System.Reflection;
using System.Reflection.Metadata;
using System.Runtime.CompilerServices;
using Microsoft.CodeAnalysis;
using TordaLor.Scaffolding;

namespace LorraLia.Web.Repl.Services;

internal sealed class MetadataReferencesCache : MetadataReferenceResolver, IMetadataReferencesCache
{
    private static readonly TordaLor.Logging.IFluentLog Log = typeof(MetadataReferencesCache).PrepareLogger();
    
    /// <summary>
    /// Names match when they are the same object or have equal simple names, compared
    /// case-sensitively, so different versions of one assembly share an entry.
    /// </summary>
    private static readonly IEqualityComparer<AssemblyName> AssemblyNameComparer = new TordaLor.Scaffolding.LambdaEqualityComparer<AssemblyName>((first, second) => ReferenceEquals(first, second) || string.Equals(first?.Name, second?.Name));
    
    private static readonly ConcurrentDictionary<AssemblyName, MetadataReference> MetadataReferenceByAssemblyName = new(AssemblyNameComparer);
    
    private static readonly ConcurrentDictionary<AssemblyName, AssemblyName[]> ReferencesByAssembly = new(AssemblyNameComparer);
    
    public MetadataReference ResolveMetadata(Assembly assembly)
    {
        var assemblyName = assembly.GetName();
        // A cached null, left by an earlier failed dependency load, is skipped so this assembly is
        // resolved again and replaces it.
        if (MetadataReferenceByAssemblyName.TryGetValue(assemblyName, out var cached) && cached != null)
        {
            return cached;
        }
        var references = ResolveMetadataByAssembly(assembly);
        MetadataReferenceByAssemblyName[assemblyName] = references;
        return references;
    }
    
    public IReadOnlyList<MetadataReference> Resolve(params Assembly[] assemblies)
    {
        var directAssemblyReferences = assemblies.Select(ResolveMetadata);
        // Only one level of dependencies is added. Example: Resolve(A), where A references B and C
        // and C fails to load, yields [A, B].
        var indirectAssemblyReferences = assemblies
            .SelectMany(x => ReferencesByAssembly.GetOrAdd(x.GetName(), _ => x.GetReferencedAssemblies()))
            .Distinct(AssemblyNameComparer)
            .Select(ResolveMetadataOrDefault)
            .Where(x => x != null);
        return directAssemblyReferences.Concat(indirectAssemblyReferences).ToArray();
    }
    
    public override bool ResolveMissingAssemblies => false;

    /// <summary>
    /// Equality is by instance, although all instances share the same static caches.
    /// </summary>
    public override bool Equals(object other) => ReferenceEquals(this, other);

    public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

    public override ImmutableArray<PortableExecutableReference> ResolveReference(string reference, string baseFilePath, MetadataReferenceProperties properties)
    {
        return ImmutableArray<PortableExecutableReference>.Empty;
    }

    public override PortableExecutableReference ResolveMissingAssembly(MetadataReference definition, AssemblyIdentity referenceIdentity)
    {
        return null;
    }

    private static MetadataReference ResolveMetadataOrDefault(AssemblyName assemblyName)
    {
        // A failed load is cached as null, and later calls on this path keep returning that null.
        return MetadataReferenceByAssemblyName.GetOrAdd(assemblyName, ResolveMetadataOrDefaultByAssembly);
    }

    /// <summary>
    /// A load exception is logged and turned into null, so one unloadable dependency doesn't fail
    /// the whole Resolve call.
    /// </summary>
    private static Assembly LoadAssemblySafe(AssemblyName assemblyName)
    {
        try
        {
            return Assembly.Load(assemblyName);
        }
        catch (Exception e)
        {
            Log.Warn($"Failed to load assembly {assemblyName}", e);
            return null;
        }
    }

    private static MetadataReference ResolveMetadataOrDefaultByAssembly(AssemblyName assemblyName)
    {
        var assembly = LoadAssemblySafe(assemblyName);
        return assembly == null ? null : ResolveMetadataByAssembly(assembly);
    }

    private static unsafe MetadataReference ResolveMetadataByAssembly(Assembly assembly)
    {
        // Assemblies without a file on disk, such as ones loaded from bytes, have an empty
        // Location and take the raw-metadata branch.
        if (!string.IsNullOrEmpty(assembly.Location) && File.Exists(assembly.Location))
        {
            // Looks for docs beside the assembly, e.g. Foo.dll becomes Foo.xml. An unreadable file
            // is logged, and the reference is built without docs.
            var xmlDocPath = Path.ChangeExtension(assembly.Location, "xml");
            DocumentationProvider provider;
            if (File.Exists(xmlDocPath))
            {
                try
                {
                    provider = XmlDocumentationProvider.CreateFromFile(xmlDocPath);
                }
                catch (Exception e)
                {
                    provider = null;
                    Log.Warn($"Failed to load XML documentation from file {xmlDocPath}", e);
                }
            }
            else
            {
                provider = null;
            }
            return MetadataReference.CreateFromFile(assembly.Location, documentation: provider);
        }

        if (assembly.TryGetRawMetadata(out var blob, out var length))
        {
            var moduleMetadata = ModuleMetadata.CreateFromMetadata((IntPtr)blob, length);
            var assemblyMetadata = AssemblyMetadata.Create(moduleMetadata);
            var portableExecutableReference = assemblyMetadata.GetReference(display: assembly.FullName);
            return portableExecutableReference;
        }

        // Only the loading step is guarded, so this exception also reaches callers resolving
        // dependencies.
        throw new ArgumentException($"Failed to create reference for assembly: {assembly}");
    }
}
