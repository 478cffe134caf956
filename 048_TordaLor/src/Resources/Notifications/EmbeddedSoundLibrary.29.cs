/*
 * Serves audio clips embedded as manifest resources in the executing assembly. At construction,
 * resource names with a supported extension are cut down to short source names and exposed as a
 * read-only observable list. A lookup by name first checks a case-insensitive in-memory cache of
 * byte arrays. On a miss, it takes a lock, matches the name's candidates against the manifest
 * names, reads the matching stream into a byte array and caches it. Failed lookups are not cached,
 * so every retry scans the resource names again.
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

internal sealed partial class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();
    /// <summary>
    /// Read once per process and shared by all instances; the constructor's listing and every cache
    /// miss in the loader scan this same array.
    /// </summary>
    private static readonly string[] ManifestResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    private readonly ReadOnlyObservableCollection<string> sourceName;
    /// <summary>
    /// Keys compare ignoring case, so loading "ping" after "Ping" is a cache hit on the same entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> internalSourceCache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrary()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Embedded resource names: {ManifestResourceNames.DumpToString()}");
        }

        var ns = typeof(EmbeddedSoundLibrary).Namespace;
        var supportedExtensions = GetSupportedExtensions();

        // Each source name drops the namespace prefix and the extension. For example,
        // "TordaLor.Resources.Notifications.Ping.wav" is listed as "Ping". Only resources whose
        // extension case-insensitively matches a supported one are kept.
        var names = ManifestResourceNames
            .Select(x => new { InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace($"{ns}.", string.Empty)) })
            .Where(x => supportedExtensions.Any(e => string.Equals(e, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(names));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{ns}] Embedded resource stream names: {names.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string name, out byte[] source)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Trying to load audio source from cache, resource={name}, size={internalSourceCache.Count}");
        }
        // The hit path reads the concurrent dictionary without taking the lock, so repeated plays
        // of a cached clip never wait on a load in progress.
        if (internalSourceCache.TryGetValue(name, out source))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Found audio source in cache: {name}");
            }

            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Source {name} was not found in cache, trying to load...");
        }
        // Loads run one at a time. Two callers that both missed the cache each load in turn, and
        // the second replaces the entry the first stored.
        lock (internalSourceCache)
        {
            byte[] internalSource;
            bool wasFound;
            // A load that reports success but yields null bytes is treated as a failure, and
            // nothing is stored in the cache.
            if (!(wasFound = TryToLoadInternalSource(name, out internalSource)) || internalSource == null)
            {
                Log.Warn($"Could not load internal audio source by name {name}");
                source = null;
                return false;
            }
            else
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Internal source was loaded: {name}");
                }

                internalSourceCache[name] = internalSource;
                source = internalSource;
                return true;
            }
        }
    }

    private bool TryToLoadInternalSource(string name, out byte[] source)
    {
        Assembly assembly = Assembly.GetExecutingAssembly();
        string fullyQualifiedResourceName = default;
        var ns = typeof(EmbeddedSoundLibrary).Namespace;

        // Each candidate gets the namespace prefix. For example, a candidate "Ping.wav" becomes
        // "TordaLor.Resources.Notifications.Ping.wav" before being compared with the manifest
        // names.
        var resourceNames = GetResourceNameCandidates(name).Select(x => $"{ns}.{x}").ToArray();
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Found {resourceNames.DumpToString()} matching names in assembly");
        }
        // The break leaves only the inner loop, so scanning goes on through all resource names.
        // The last manifest name, in manifest order, that matches any candidate is the one kept.
        foreach (string iter in ManifestResourceNames)
        {
            foreach (string resourceName in resourceNames)
            {
                if (string.Equals(resourceName, iter, StringComparison.OrdinalIgnoreCase))
                {
                    // A match that differs only in letter case is logged, so a caller's casing
                    // mismatch shows up in debug output.
                    if (iter != resourceName)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"Found matching resource - {iter}::{resourceName}");
                        }
                    }
                    fullyQualifiedResourceName = iter;
                    break;
                }
            }
        }

        // The name starts as null and stays null when no manifest name matched any candidate.
        if (string.IsNullOrEmpty(fullyQualifiedResourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Could not find resource {name} in assembly");
            }
            source = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Found resource {fullyQualifiedResourceName} in assembly");
        }
        using var stream = assembly.GetManifestResourceStream(fullyQualifiedResourceName);
        if (stream == null)
        {
            var resources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Embedded resource: {fullyQualifiedResourceName} was not found in assembly, existing resourcesList: {resources.DumpToString()}");
            }
            source = null;
            return false;
        }
        else
        {
            // The buffer is sized from the stream's length and filled by a single Read call.
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Loaded embedded audio resource: {fullyQualifiedResourceName}, size={buffer.Length}");
            }

            source = buffer;
            return true;
        }
    }
}
