/*
 * Indexes loaded assemblies by the namespaces their types declare, in both directions: assembly
 * name to namespaces, and namespace to assemblies. Assemblies wait in a concurrent queue and are
 * indexed lazily: each lookup takes the lock and processes the queue before reading the
 * dictionaries. Indexing one assembly reads its types, records its namespace set, then adds the
 * assembly to the immutable set of each of those namespaces. One lazily built instance is shared
 * through Instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using System.Threading;
using LorraLia.Repl.Scaffolding;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace LorraLia.Repl.Services;

internal sealed partial class CsharpNamespacesCache : DisposableReactiveObject, ICsharpNamespacesCache
{
    private static readonly Lazy<CsharpNamespacesCache> InstanceSupplier = new(() => new CsharpNamespacesCache(IAssemblyTracker.Instance));
    private static readonly IFluentLog Log = typeof(CsharpNamespacesCache).PrepareLogger();
    /// <summary>
    /// Shared empty result for unknown assembly names; the same instance is stored for every such
    /// name.
    /// </summary>
    private static readonly HashSet<string> EmptySet = new();
        
    private readonly ConcurrentQueue<Assembly> unprocessedAssemblies = new();
    private readonly NamedLock migrationsLock = new(nameof(CsharpNamespacesCache));
    private readonly ConcurrentDictionary<AssemblyName, ISet<string>> namespacesByAssemblyName = new(ReplHelper.AssemblyNameComparer);
    private readonly ConcurrentDictionary<string, ImmutableHashSet<Assembly>> assembliesByNamespace = new();
    /// <summary>
    /// Passed to the queue processing as its thread limit, which is why the counter and the
    /// namespace index are updated atomically.
    /// </summary>
    private readonly int maxProcessingThreads = 2;

    internal static ICsharpNamespacesCache Instance => InstanceSupplier.Value;
        
    /// <summary>
    /// Only drops assemblies still waiting in the queue; namespaces already indexed stay in both
    /// dictionaries.
    /// </summary>
    public void Clear()
    {
        using var @lock = migrationsLock.Enter();
        unprocessedAssemblies.Clear();
    }

    public ISet<string> GetNamespaces(AssemblyName assemblyName)
    {
        using var @lock = migrationsLock.Enter();
        EnsureQueueIsProcessed();
        // An unknown name is logged once and stored mapped to EmptySet. Later calls return that
        // set without a warning until the assembly is indexed and its entry is overwritten.
        return namespacesByAssemblyName.GetOrAdd(assemblyName, static x =>
        {
            Log.WithSuffix($"AssemblyName {x}").Warn("Could not get namespaces by assembly name, at this point they should be known");
            return EmptySet;
        });
    }

    public IReadOnlySet<Assembly> ResolveAssembliesByNamespace(string @namespace)
    {
        using var @lock = migrationsLock.Enter();
        EnsureQueueIsProcessed();
        return assembliesByNamespace.TryGetValue(@namespace, out var result) ? result : ImmutableHashSet<Assembly>.Empty;
    }

    private void EnsureQueueIsProcessed()
    {
        Log.Info($"Detected unprocessed assemblies({unprocessedAssemblies.Count})");
        var sw = ValueStopwatch.StartNew();
        var processedAssembliesCount = 0;

        // A failure in one assembly is logged and not counted, and the other assemblies are still
        // processed.
        unprocessedAssemblies.Process(assembly =>
        {
            try
            {
                Log.Info($"Loading namespaces from assembly {assembly}");
                LoadMetadataFromAssembly(assembly);
                Interlocked.Increment(ref processedAssembliesCount);
            }
            catch (Exception e)
            {
                Log.Warn($"Failed to process the assembly: {assembly}", e);
            }
        }, maxProcessingThreads);
        
        Log.Info($"Processed assemblies({processedAssembliesCount}) in {sw.ElapsedMilliseconds:F0}ms");
    }

    private void LoadMetadataFromAssembly(Assembly assembly)
    {
        var namespaces = ResolveNamespaces(assembly);
        var assemblyName = assembly.GetName();

        // Overwrites any EmptySet placeholder that GetNamespaces stored for this name.
        namespacesByAssemblyName[assemblyName] = namespaces;

        foreach (var @namespace in namespaces)
        {
            // Two threads here may add to the same namespace, so the update is done atomically.
            assembliesByNamespace.AddOrUpdate(
                @namespace,
                _ => ImmutableHashSet.Create(ReplHelper.AssemblyComparer, assembly),
                (_, dependentAssemblies) => dependentAssemblies.Add(assembly));
        }
    }

    private static ISet<string> ResolveNamespaces(Assembly assembly)
    {
        try
        {
            // Types in the global namespace are dropped. Any exception while reading types yields
            // an empty set instead of stopping the indexing.
            return assembly.GetTypes()
                .Select(assemblyType => new { assemblyType, typeNamespace = assemblyType.Namespace })
                .Where(x => !string.IsNullOrEmpty(x.typeNamespace))
                .Select(x => x.typeNamespace)
                .ToHashSet();
        }
        catch (Exception e)
        {
            Log.Warn($"Failed to load namespaces of assembly {assembly}", e);
            return new HashSet<string>();
        }
    }

    private void EnqueueAssembly(Assembly assembly)
    {
        Log.Debug($"Adding assembly to processing queue: {assembly}, size: {unprocessedAssemblies.Count}");
        unprocessedAssemblies.Enqueue(assembly);
    }
}
