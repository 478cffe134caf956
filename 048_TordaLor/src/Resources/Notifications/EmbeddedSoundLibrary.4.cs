/*
 * Exposes the sound files embedded in the executing assembly as named sources and returns their
 * bytes on request. The constructor turns the manifest resource names into short names, keeping
 * only those with a supported extension. A load first checks a case-insensitive cache without
 * locking. On a miss it resolves the name under a lock by prefixing each candidate name with this
 * namespace, comparing against the manifest names, reading the matched stream and caching the
 * bytes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reflection;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();
    /// <summary>
    /// Read once for the type and shared by every instance; both the constructor mapping and the
    /// lookup scan use this array.
    /// </summary>
    private static readonly string[] resourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    /// <summary>
    /// Keys ignore case, so a request for "PING" hits bytes cached under "ping".
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);
    private readonly ReadOnlyObservableCollection<string> sourceName;

    public EmbeddedSoundLibrary()
    {
        Log.Debug(() => $"Embedded audio assets: {resourceNames.DumpToString()}");

        var assemblyNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        var extensions = GetSupportedExtensions();
        // The namespace prefix and extension are stripped, e.g.
        // "TordaLor.Resources.Notifications.ping.wav" is offered as "ping"; files of other types
        // are dropped.
        var mapping = resourceNames.Select(x => new {InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace(assemblyNamespace + ".", string.Empty))}).Where(x => extensions.Any(extension => string.Equals(extension, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)));
        var sourceNames = mapping.Select(x => x.SourceName).ToArray();

        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sourceNames));

        Log.Debug(() => $"{nameof(EmbeddedSoundLibrary)} mapping for {assemblyNamespace}: {sourceNames.DumpToString()}");
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string sourceName, out byte[] contents)
    {
        Log.Debug(() => $"Trying to get value from cache by key {sourceName}, count: {cache.Count}");
        // Fast path: a cached entry is returned without taking the lock.
        if (cache.TryGetValue(sourceName, out contents))
        {
            Log.Debug($"Cache hit {sourceName}");
            return true;
        }

        Log.Debug($"Getting resource from cache {sourceName}");

        // Misses are resolved and stored one at a time under this lock; the cache is not checked
        // again inside it.
        lock (cache)
        {
            // A lookup that reports success but yields null bytes is treated as a failure too, so
            // null is never cached.
            if (!this.TryGetValue(sourceName, out var fileBytes) || fileBytes == null)
            {
                Log.Warn($"Failed to load system resource {sourceName}");
                contents = null;
                return false;
            }

            Log.Debug($"Got resource {sourceName}");

            cache[sourceName] = fileBytes;
            contents = fileBytes;
            return true;
        }
    }

    private bool TryGetValue(string sourceName, out byte[] contents)
    {
        var assemblyNamespace = typeof(EmbeddedSoundLibrary).Namespace;
        // Candidates are relative, so each gets the namespace prefix to be comparable with the
        // full manifest names.
        var names = this.GetResourceNameCandidates(sourceName).Select(x => assemblyNamespace + "." + x).ToArray();
        var assembly = Assembly.GetExecutingAssembly();

        Log.Debug(() => $"Trying to locate resource among {names.DumpToString()}");

        string found = null;
        // The break leaves only the inner loop, so scanning continues; if several resource names
        // match, the last one in manifest order is used.
        foreach (var resourceName in resourceNames)
        {
            foreach (var name in names)
            {
                if (string.Equals(name, resourceName, StringComparison.OrdinalIgnoreCase))
                {
                    if (resourceName != name)
                    {
                        Log.Debug(() => $"Resource {resourceName} matched target {name} ignoring case");
                    }

                    found = resourceName;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(found))
        {
            Log.Debug($"Resource {sourceName} is not found");
            contents = null;
            return false;
        }

        Log.Debug($"Loading resource {found}");

        using var resourceStream = assembly.GetManifestResourceStream(found);
        if (resourceStream == null)
        {
            var availableResources = assembly.GetManifestResourceNames();
            Log.Debug($"No resource {found} among {availableResources.DumpToString()}");
            contents = null;
            return false;
        }

        // The buffer is sized to the stream's full length and filled by one read call.
        var buffer = new byte[resourceStream.Length];
        resourceStream.Read(buffer, 0, buffer.Length);

        Log.Debug(() => $"Read resource {found}, {buffer.Length} bytes");

        contents = buffer;
        return true;
    }
}
