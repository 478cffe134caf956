/*
 * Exposes the sound files embedded in the executing assembly as a named sound library, and loads
 * their bytes on demand through a cache. The constructor turns the assembly's manifest resource
 * names into plain sound names by dropping this namespace's prefix and the file extension. It
 * keeps only resources whose extension is one of the supported ones. TryToLoadSourceByName first
 * checks the case-insensitive cache. On a miss, it looks up the matching resource under a lock,
 * reads the resource's stream into a byte array, and stores that array in the cache.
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
    /// Read once when the type is initialized and shared by every instance; both the constructor
    /// and the lookup scan this array.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// Keys ignore case, so "Ding" and "ding" share one cached entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new (StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Embedded resources: {ResourceNames.DumpToString()}");
        }
        var rootNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var extensions = GetSupportedExtensions();
        // Example: "TordaLor.Resources.Notifications.ding.wav" becomes "ding.wav" after Replace
        // and then "ding". Replace removes every occurrence of the prefix, not only a leading one.
        // The extension filter tests the full resource name.
        var sounds = ResourceNames.Select(x => new { SourceName = Path.GetFileNameWithoutExtension(x.Replace(rootNamespace+".", string.Empty)), InternalResourceName = x })
            .Where(x => extensions.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        // Built once here; nothing in this class adds or removes names afterwards.
        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sounds));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Path: {rootNamespace}, internal sounds: {sounds.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string name, out byte[] resource)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loading {name}, total sounds in cache: {cache.Count}");
        }
        // Lock-free fast path for sounds that were already loaded.
        if (cache.TryGetValue(name, out resource))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Sound with name: {name} was found in a cache");
            }
            return true;
        }

        var result = false;

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Sound with name: {name} wasn't found in a cache - preforming load");
        }
        // Misses are loaded one at a time; the indexer assignment overwrites any existing entry
        // for the same key.
        lock (cache)
        {
            // Failures are not cached, so a later call for the same name repeats the lookup.
            if (!TryToLookupAudioResource(name, out var loaded) || loaded is null)
            {
                Log.Warn($"Failed to load audio resource {name}");
                return false;
            }
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Adding {name} to cache");
            }
            cache[name] = loaded;
            resource = loaded;
            result = true;
        }

        return result;
    }

    private bool TryToLookupAudioResource(string name, out byte[] bytes)
    {
        var assembly = Assembly.GetExecutingAssembly();
        // Candidate names from GetFileNamesWithExtensions are prefixed with this namespace so they can be compared
        // against full manifest resource names.
        var candidates = GetFileNamesWithExtensions(name).Select(x=>$"{typeof(EmbeddedSoundLibrarySource).Namespace}.{x}").ToArray();
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Resource names\n {candidates.DumpToString()}");
        }

        string? resourceName = null;

        // The break only leaves the inner loop, so if several resources match, the last matching
        // entry in ResourceNames is used.
        for (var i = 0; i < ResourceNames.Length; i++)
        {
            var resourceItem = ResourceNames[i];
            for (var j = 0; j < candidates.Length; j++)
            {
                var candidate = candidates[j];
                if (string.Equals(candidate, resourceItem, StringComparison.OrdinalIgnoreCase))
                {
                    // Candidates can differ from the real name only in letter case; the real name
                    // is kept because GetManifestResourceStream compares names exactly.
                    if (resourceItem != candidate)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"Resource {resourceItem} has been found with different case {candidate} - using actual resource name");
                        }
                    }
                    resourceName = resourceItem;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Resource name {name} was not found among assembly resources");
            }

            bytes = default;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Trying to open audio stream with resource name: {resourceName}");
        }

        var stream = assembly.GetManifestResourceStream(resourceName);
        if (stream is null)
        {
            var availableResources = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Resource {resourceName} not found in a resources: {availableResources.DumpToString()}");
            }

            bytes = default;
            return false;
        }

        using (stream)
        {
            // The buffer is sized from the stream's full length, and a single Read call is used to
            // fill it.
            var content = new byte[stream.Length];
            stream.Read(content, 0, content.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Loaded {resourceName}, {content.Length} bytes total");
            }

            bytes = content;
            return true;
        }
    }
}
