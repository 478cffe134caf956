/*
 * Exposes the sound files embedded in this assembly as a named library and loads their bytes on
 * demand. The constructor keeps the manifest resource names whose extension is among
 * GetSupportedExtensions, strips the namespace prefix and the extension, and publishes the result
 * as a read-only observable list. TryToLoadSourceByName first checks a case-insensitive byte
 * cache. On a miss it locks the cache and calls TryLoadIcon, which matches candidate names against
 * the manifest names and reads the matching resource stream. Successful loads are stored in the
 * cache, so later calls for the same name skip the stream.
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

internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
{
    private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();

    /// <summary>
    /// Read once per type; both the constructor's name list and TryLoadIcon's matching use this
    /// snapshot.
    /// </summary>
    private static readonly string[] Resources = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    private readonly ReadOnlyObservableCollection<string> sourceName;
    /// <summary>
    /// Keys compare ignoring case, so "Alert" and "alert" share one cached entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> loadCache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug("All loaded resources:\n" + Resources.DumpToString());
        }

        var nameSpace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var supportedExtensions = GetSupportedExtensions();
        var absoluteResource = Resources
            .Select(resource => new
            {
                InternalResourceName = resource,
                SourceName = Path.GetFileNameWithoutExtension(resource.Replace(nameSpace + ".", string.Empty))
            })
            .Where(resource => supportedExtensions.Any(extension => string.Equals(extension, Path.GetExtension(resource.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(resource => resource.SourceName)
            .ToArray();
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(absoluteResource));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{nameSpace} resources: {absoluteResource.DumpToString()}");
        }
    }

    public sealed override ReadOnlyObservableCollection<string> SourceName => sourceName;

    public sealed override bool TryToLoadSourceByName(string name, out byte[] data)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading sound of source {name} from cache (cache size - {loadCache.Count})");
        }

        // Fast path without the lock, relying on ConcurrentDictionary reads.
        if (loadCache.TryGetValue(name, out data))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Got sound {name} from cache");
            }

            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Got no sound {name} in cache, loading from resource");
        }

        // The lock serialises resource reads, but the cache is not checked again inside it. Two
        // threads that miss together both load, and the later write replaces the earlier one.
        lock (loadCache)
        {
            if (!TryLoadIcon(name, out var loaded) || loaded == null)
            {
                Log.Warn($"Sound was loaded concurrently by another thread - {name}");
                data = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug("Sound not found in cache, consulting with resources: " + name);
            }

            // The indexer overwrites any entry stored for this name in the meantime.
            loadCache[name] = loaded;
            data = loaded;
        }

        return true;
    }

    /// <summary>
    /// Candidate names come from GetPossibleSourceNames and are prefixed with
    /// "&lt;namespace&gt;.", for example a candidate "Sound.alert.wav" becomes
    /// "TordaLor.Resources.Notifications.Sound.alert.wav".
    /// </summary>
    private bool TryLoadIcon(string name, out byte[] bytes)
    {
        var nameSpace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var possibleResources = GetPossibleSourceNames(name).Select(fileName => nameSpace + "." + fileName).ToArray();
        var assembly = Assembly.GetExecutingAssembly();
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Searching for possible resource names: {possibleResources.DumpToString()}");
        }

        string resource = default;
        // The break ends only the candidate loop, and the outer loop keeps scanning. If several
        // manifest names match, the last one in Resources is used.
        foreach (var knownResource in Resources)
        {
            foreach (var possibleResource in possibleResources)
            {
                if (string.Equals(possibleResource, knownResource, StringComparison.OrdinalIgnoreCase))
                {
                    // Logged only when the match differs in letter case from the candidate.
                    if (knownResource != possibleResource && Log.IsDebugEnabled)
                    {
                        Log.Debug($"Matched internal resource {knownResource} with possible resource {possibleResource}");
                    }

                    resource = knownResource;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(resource))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"No resource found for sound source {name}");
            }

            bytes = default;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading internal resource {resource}");
        }

        // The using declaration disposes the stream on every return path below.
        using var stream = assembly.GetManifestResourceStream(resource);
        if (stream == null)
        {
            var allResources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Resource {resource} is absent, stream is NULL (resources: {allResources.DumpToString()})");
            }

            bytes = default;
            return false;
        }

        // The buffer is sized from stream.Length and filled by a single Read call.
        var data = new byte[stream.Length];
        stream.Read(data, 0, data.Length);
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loaded resource {resource}, total size: {data.Length}");
        }

        bytes = data;
        return true;
    }
}
