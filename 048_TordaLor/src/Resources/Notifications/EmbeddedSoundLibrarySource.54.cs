/*
 * Serves notification sounds from audio files embedded as manifest resources in the executing
 * assembly. The constructor builds the list of source names from resources whose extension is
 * among AudioFileExtensions(), stripping the namespace-and-category prefix and the extension from
 * each. A lookup by name checks a case-insensitive byte cache first. On a miss, it takes a lock on
 * the cache, matches candidate resource names case-insensitively, reads the chosen resource into
 * memory and caches it. Failed lookups are not cached, so each call retries them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrarySource : BaseSoundLibrarySource, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// Read once per type and shared by the constructor's name listing and every lookup.
    /// </summary>
    private static readonly string[] KnownResources = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// Keys ignore case, so "Alert" and "alert" hit one entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        Log.Debug(() => $"Operating embedded resources:\n{KnownResources.DumpToString()}");

        var ns = typeof(EmbeddedSoundLibrarySource).Namespace;
        var knownSoundExtensions = AudioFileExtensions();
        var names = KnownResources
                    .Select(x => new { InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace($"{ns}.{CategoryName}.", string.Empty)) })
                    .Where(x => knownSoundExtensions.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                    .Select(x => x.SourceName)
                    .ToArray();

        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(names));
        Log.Debug(() => $"[{ns}] Embedded resource source file names:\n{names.DumpToString()}");
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string sourceName, out byte[] soundBytes)
    {
        Log.Debug(() => $"[{sourceName}] Checking cache({cache.Count})...");

        // A hit returns here without taking the lock.
        if (cache.TryGetValue(sourceName, out soundBytes))
        {
            Log.Debug(() => $"Item found in cache: {sourceName}");
            return true;
        }

        Log.Debug(() => $"No item {sourceName} found in cache, looking for resource...");

        // Misses load one at a time. The cache is not rechecked inside the lock, so concurrent
        // misses on one name each read the resource, and the last write stays.
        lock (cache)
        {
            if (TryToLoadInternalByName(sourceName, out var value) && value != null)
            {
                Log.Debug(() => $"Item found in resources: {sourceName}");
                cache[sourceName] = value;
                soundBytes = value;
                return true;
            }

            Log.Warn(() => $"Failed to find resource {sourceName}");

            soundBytes = null;
            return false;
        }
    }

    private bool TryToLoadInternalByName(string sourceName, out byte[] soundBytes)
    {
        var executingAssembly = Assembly.GetExecutingAssembly();
        var ns = typeof(EmbeddedSoundLibrarySource).Namespace;
        // Each path from AudioFilePaths(sourceName) becomes a full resource name in the same
        // "<ns>.<CategoryName>." form that the constructor strips.
        var prefixVariants = AudioFilePaths(sourceName).Select(x => $"{ns}.{CategoryName}.{x}").ToArray();
        Log.Debug(() => $"Searching for variants:\n{prefixVariants.DumpToString()}");

        string resourceName = null;
        // The break leaves only the inner loop, so scanning continues and the last matching
        // resource in KnownResources order is the one used.
        foreach (var knownResource in KnownResources)
        {
            foreach (var prefixVariant in prefixVariants)
            {
                if (!string.Equals(prefixVariant, knownResource, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // A match that differs only in case is still accepted; it is only logged.
                if (knownResource != prefixVariant)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Resource doesn't match known pattern:\n{knownResource} != {prefixVariant}");
                    }
                }

                resourceName = knownResource;
                break;
            }
        }

        // Reached when no candidate matched any known resource name.
        if (string.IsNullOrEmpty(resourceName))
        {
            Log.Debug(() => $"Embedded file for source name {sourceName} doesn't exist");
            soundBytes = null;
            return false;
        }

        Log.Debug(() => $"Got resource {resourceName}");

        var resourceStream = executingAssembly.GetManifestResourceStream(resourceName);
        if (resourceStream == null)
        {
            var knownResources = executingAssembly.GetManifestResourceNames();
            Log.Debug(() => $"Failed to read resource {resourceName}, available resources:\n{knownResources.DumpToString()}");
            soundBytes = null;
            return false;
        }

        using var stream = resourceStream;
        // The buffer is sized from the stream length, so the whole file is held in memory and
        // later kept in the cache.
        var result = new byte[stream.Length];
        stream.Read(result, 0, result.Length);
        Log.Debug(() => $"Loaded embedded resource {resourceName} (size: {result.Length})");
        soundBytes = result;
        return true;
    }
}
