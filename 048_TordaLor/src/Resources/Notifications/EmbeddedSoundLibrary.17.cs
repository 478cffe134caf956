/*
 * Lists the sounds embedded as manifest resources in this assembly and loads their bytes by name,
 * keeping loaded content in a cache. The constructor builds the name list once: it keeps resources
 * whose extension is supported and strips the namespace prefix and the extension.
 * TryToLoadSourceByName checks the case-insensitive cache first. On a miss it holds a lock while
 * TryToLoadAudioFile turns the name into full resource names, finds a matching manifest entry and
 * reads its stream into a byte array, which is then cached. A failed lookup stores nothing, so a
 * later call searches again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications;

internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();
    /// <summary>
    /// Read once when the type is first used and shared by every instance; it serves both the name
    /// list and the lookups.
    /// </summary>
    private static readonly string[] AllResources = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    /// <summary>
    /// Keys ignore case, so "ding" and "Ding" share one cached array.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);
    private readonly ReadOnlyObservableCollection<string> sourceName;

    public EmbeddedSoundLibrary()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Embedded resources - {AllResources.DumpToString()}");
        }

        var ns = typeof(EmbeddedSoundLibrary).Namespace;
        var allowedExtensions = GetSupportedExtensions();
        // For example, with ns "TordaLor.Resources.Notifications", the resource
        // "TordaLor.Resources.Notifications.Ding.wav" becomes "Ding.wav" after Replace, then
        // "Ding". It is kept only if ".wav" matches a supported extension, ignoring case. Replace
        // removes every occurrence of the prefix, not just a leading one.
        var allResources = AllResources
            .Select(x => new
            {
                FileName = x,
                ShortName = Path.GetFileNameWithoutExtension(x.Replace(ns + ".", string.Empty))
            })
            .Where(x => allowedExtensions.Any(ext => string.Equals(ext, Path.GetExtension(x.FileName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.ShortName)
            .ToArray();
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(allResources));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{ns}] Constructed successfully: {allResources.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public override bool TryToLoadSourceByName(string name, out byte[] content)
    {
        var result = default(bool);
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resolving sound content for name '{name}', cache size: {cache.Count}");
        }

        // Lock-free fast path; a hit returns the cached array itself.
        if (cache.TryGetValue(name, out content))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Resolving name from cache: {name}");
            }

            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Sound {name} wasn't found in cache, loading from manifest resources...");
        }

        // Serializes manifest reads and cache writes between concurrent misses.
        lock (cache)
        {
            if (!TryToLoadAudioFile(name, out var audioContent) || audioContent == null)
            {
                Log.Warn($"Sound was cached concurrently, using from cache, name '{name}'");
                content = null;
                return result = false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Caching sound - name: '{name}'.");
            }

            // Only successful loads reach the cache.
            cache[name] = audioContent;
            content = audioContent;
            result = true;
        }

        return result;
    }

    private bool TryToLoadAudioFile(string name, out byte[] content)
    {
        var assembly = Assembly.GetExecutingAssembly();
        // Each candidate gets the namespace prefix so it can be compared with full manifest names,
        // e.g. "Ding.wav" becomes "TordaLor.Resources.Notifications.Ding.wav".
        var allowedExtensions = GetFileNameCandidates(name)
            .Select(x => typeof(EmbeddedSoundLibrary).Namespace + "." + x)
            .ToArray();
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resolving content, patterns: {allowedExtensions.DumpToString()}");
        }

        string resourceFileName = null;
        foreach (var resourceName in AllResources)
        {
            foreach (var ext in allowedExtensions)
            {
                // Matching ignores case; the next check only logs when the casing differs.
                if (!string.Equals(ext, resourceName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (resourceName != ext && Log.IsDebugEnabled)
                {
                    Log.Debug($"Resource {resourceName} matched pattern {ext} ignoring case");
                }

                resourceFileName = resourceName;
                // Leaves only the inner loop; the outer loop keeps scanning, so a later matching
                // resource replaces resourceFileName.
                break;
            }
        }

        if (string.IsNullOrEmpty(resourceFileName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Embedded resource {name} wasn't found by name");
            }

            content = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resolving embedded resource by name '{resourceFileName}'");
        }

        // A null stream is reported as a failed load, like a missing name.
        var resourceStream = assembly.GetManifestResourceStream(resourceFileName);
        if (resourceStream == null)
        {
            var allResources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Resource file {resourceFileName} wasn't found in assembly manifest resource, all resources are: {allResources.DumpToString()}");
            }

            content = null;
            return false;
        }

        // Disposes the resource stream once its bytes are copied into a buffer sized from its
        // Length.
        using (var sourceStream = resourceStream)
        {
            var length = new byte[sourceStream.Length];
            sourceStream.Read(length, 0, length.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Content for embedded resource {resourceFileName}, length: {length.Length}");
            }

            content = length;
            return true;
        }
    }
}
