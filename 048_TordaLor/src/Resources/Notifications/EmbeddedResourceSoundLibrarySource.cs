/*
 * Exposes sound clips embedded as manifest resources in the executing assembly as a library of
 * named sounds. The constructor turns each resource name with a supported extension into a short
 * source name, and SourceName publishes these names. TryToLoadSourceByName first checks a
 * case-insensitive byte cache. On a miss it calls TryToLoadResourceByName under a lock, which
 * builds candidate resource names and reads the matching resource stream into an array. Only
 * successful loads are cached, so a name that is not found is searched again on every request.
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

internal sealed class EmbeddedResourceSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource, ISoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedResourceSoundLibrarySource).PrepareLogger();
    /// <summary>
    /// This list of resource names is read once for the type, and both the constructor and each
    /// lookup scan it.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// Keys are compared ignoring case, so requests for "Ping" and "ping" share one cached array.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

    public EmbeddedResourceSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resource names: {ResourceNames.DumpToString()}");
        }

        var resourceNamespace = typeof(EmbeddedResourceSoundLibrarySource).Namespace;
        var supportedExtensions = GetSupportedExtensions();

        // The source name drops the namespace prefix and the extension, e.g.
        // "TordaLor.Resources.Notifications.ping.wav" becomes "ping". Only resources whose
        // extension matches a supported one, ignoring case, are kept.
        var names = ResourceNames
            .Select(x => new {InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace($"{resourceNamespace}.", string.Empty))})
            .Where(x => supportedExtensions.Any(ext => string.Equals(ext, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        // The wrapper keeps consumers from changing the list, and nothing here changes it after
        // construction.
        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(names));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loaded source names ns:{resourceNamespace}: {names.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string name, out byte[] data)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading data by name: [{name}], cached items: {cache.Count}");
        }

        // A hit returns without taking the lock: TryGetValue has already set data, and control
        // falls through to the final return true.
        if (!cache.TryGetValue(name, out data))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Source is not cached: [{name}]");
            }

            // Misses are loaded one at a time under a lock on the cache object.
            lock (cache)
            {
                // A null result counts as a failure, so it is never stored in the cache.
                if (TryToLoadResourceByName(name, out var loadedData) && loadedData is not null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Source data is loaded, refreshing cache by name {name}");
                    }
                    cache[name] = loadedData;
                    data = loadedData;
                    return true;
                }
                else
                {
                    Log.Warn($"Failed to load source by name - {name}");
                    data = null;
                    return false;
                }
            }
        }
        else
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Source is cached: {name}");
            }
        }
        return true;
    }

    private bool TryToLoadResourceByName(string name, out byte[] data)
    {
        var assembly = Assembly.GetExecutingAssembly();
        var resourceNamespace = typeof(EmbeddedResourceSoundLibrarySource).Namespace;
        // Each name from GetFileNamesWithExtensions gets the namespace prefix; if it yields
        // "ping.wav", the candidate is "TordaLor.Resources.Notifications.ping.wav".
        var candidates = GetFileNamesWithExtensions(name).Select(x => $"{resourceNamespace}.{x}").ToArray();
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Searching resource using patterns: {candidates.DumpToString()}]");
        }

        string resourceName = null;
        // The break leaves only the inner loop, so scanning goes on through every resource. If a
        // later resource also matches, it overwrites resourceName, and the last match wins.
        foreach (var resource in ResourceNames)
        {
            for (var idx = 0; idx < candidates.Length; ++idx)
            {
                var candidate = candidates[idx];
                if (!string.Equals(candidate, resource, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // The ordinal comparison differs here only when the match depended on ignoring
                // case.
                if (resource != candidate)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{resource}] matches {candidate} only when ignoring case");
                    }
                }
                resourceName = resource;
                break;
            }
        }

        // resourceName stays null when no candidate matched any resource.
        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Sound resource [{name}] was not found");
            }
            data = null;
            return false;
        }
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Found matching resource: [{resourceName}]");
        }
        var stream = assembly.GetManifestResourceStream(resourceName);
        if (stream != null)
        {
            using (stream)
            {
                // The buffer is sized from the stream's Length and is filled with a single Read
                // call.
                var buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{resourceName}] was loaded, sound length: {buffer.Length}");
                }
                data = buffer;
                return true;
            }
        }
        // This point is reached only when GetManifestResourceStream returned null for a name that
        // was found in the list, so the names are fetched again for the log.
        var manifestResourceNames = assembly.GetManifestResourceNames();
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{resourceName}] source was not found, available sources: {manifestResourceNames.DumpToString()}");
        }
        data = null;
        return false;
    }
}
