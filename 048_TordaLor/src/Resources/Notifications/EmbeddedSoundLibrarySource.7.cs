/*
 * Exposes sound files embedded in the executing assembly as a named sound library. The constructor
 * filters the assembly's manifest resource names to supported extensions and publishes their short
 * names through SourceName. TryToLoadSourceByName first serves bytes from a case-insensitive
 * cache. On a miss it locks the cache, resolves the name to a resource through
 * TryToLoadFromResources, reads the whole stream and stores the bytes. Failed lookups are not
 * cached, so each retry scans the resource list again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reflection;
using System.Windows;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Services;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// Read once for the type and shared by the constructor and every lookup, so the set of
    /// resources is fixed for the process lifetime.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// Keys compare with OrdinalIgnoreCase, so "Alert" and "alert" hit the same cached entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> loadedSources = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
    
    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled) Log.Debug(ResourceStringLookup.GetString(25608) + ResourceNames.DumpToString());
        var ns = typeof(EmbeddedSoundLibrarySource).Namespace;
        var mappings = GetSupportedExtensions();
        // Each short name is the resource name with the namespace-plus-lookup-string prefix
        // removed and the extension dropped. Resources whose extension, compared
        // case-insensitively, is not in GetSupportedExtensions are skipped.
        var soundName = ResourceNames
            .Select(resourceName => new
            {
                InternalResourceName = resourceName,
                SourceName = Path.GetFileNameWithoutExtension(resourceName.Replace(ns + ResourceStringLookup.GetString(25636), string.Empty))
            })
            .Where(resource => mappings.Any(extension => string.Equals(extension, Path.GetExtension(resource.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(resource => resource.SourceName)
            .ToArray();
        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(soundName));      
        if (Log.IsDebugEnabled) Log.Debug(ResourceStringLookup.GetString(25638) + ns + ResourceStringLookup.GetString(31966) + soundName.DumpToString());
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string name, out byte[] resource)
    {
        if (Log.IsDebugEnabled) Log.Debug(ResourceStringLookup.GetString(31907) + name + ResourceStringLookup.GetString(31823) + loadedSources.Count + ResourceStringLookup.GetString(29291));

        // Lock-free fast path: a cached entry is returned without touching the resource list.
        if (loadedSources.TryGetValue(name, out resource))
        {
            if (Log.IsDebugEnabled) Log.Debug(ResourceStringLookup.GetString(29294) + name);
            return true;
        }

        if (Log.IsDebugEnabled) Log.Debug(ResourceStringLookup.GetString(29195) + name + ResourceStringLookup.GetString(30642));

        // Misses are serialized, but the cache is not checked again inside the lock. Two callers
        // that miss at the same time each load the bytes, and the later assignment replaces the
        // earlier one.
        lock (loadedSources)
        {
            // A success result carrying null data is treated as a failure, so null is never stored
            // in the cache.
            if (!TryToLoadFromResources(name, out var res) || res == null)
            {
                Log.Warn(ResourceStringLookup.GetString(29849) + name);
                return false;
            }

            if (Log.IsDebugEnabled) Log.Debug(ResourceStringLookup.GetString(29780) + name);
            loadedSources[name] = res;
            resource = res;
        }

        return true;
    }

    private bool TryToLoadFromResources(string name, out byte[] resourceData)
    {
        var assembly = Assembly.GetExecutingAssembly();

        var ns = typeof(EmbeddedSoundLibrarySource).Namespace;
        // One candidate full resource name is built for each variant that GetExtensionVariants
        // yields for the name.
        string[] parts = GetExtensionVariants(name).Select(variant => ns + ResourceStringLookup.GetString(31685) + variant).ToArray();

        if (Log.IsDebugEnabled) Log.Debug(ResourceStringLookup.GetString(18911) + parts.DumpToString() + ResourceStringLookup.GetString(17117));
        string mostMatching = null;
        // The break leaves only the inner loop, and mostMatching is overwritten on each hit. As a
        // result, the last entry in ResourceNames that equals any candidate is the one chosen.
        foreach (var item in ResourceNames)
        {
            for (var i = 0; i < parts.Length; ++i)
            {
                var key = parts[i];
                if (string.Equals(key, item, StringComparison.OrdinalIgnoreCase))
                {
                    // The strings already matched ignoring case, so this only logs when they
                    // differ by case.
                    if (item != key && Log.IsDebugEnabled)
                    {
                        Log.Debug(ResourceStringLookup.GetString(17140) + item + ResourceStringLookup.GetString(17053) + key + ResourceStringLookup.GetString(17066));
                    }

                    mostMatching = item;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(mostMatching))
        {
            if (Log.IsDebugEnabled) Log.Debug(ResourceStringLookup.GetString(17070) + name + ResourceStringLookup.GetString(17022));
            resourceData = null;
            return false;
        }

        if (Log.IsDebugEnabled) Log.Debug(ResourceStringLookup.GetString(16412) + mostMatching + ResourceStringLookup.GetString(17117));
        // A null stream ends the lookup without throwing, and all available names are logged for
        // diagnosis.
        var resource = assembly.GetManifestResourceStream(mostMatching);
        if (resource == null)
        {
            var allAvailable = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled) Log.Debug(ResourceStringLookup.GetString(18366) + mostMatching + ResourceStringLookup.GetString(18265) + allAvailable.DumpToString());
            resourceData = null;
            return false;
        }

        // The stream is disposed before the method returns, and the caller only receives the
        // copied byte array.
        using (resource)
        {
            // The buffer is sized from the stream's reported Length and filled with a single Read
            // call.
            var result = new byte[resource.Length];
            resource.Read(result, 0, result.Length);

            if (Log.IsDebugEnabled) Log.Debug(ResourceStringLookup.GetString(18286) + mostMatching + ResourceStringLookup.GetString(18231) + result.Length + ResourceStringLookup.GetString(18234));
            resourceData = result;
        }

        return true;
    }
}
