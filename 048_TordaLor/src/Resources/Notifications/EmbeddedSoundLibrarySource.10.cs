/*
 * Lists the audio files embedded as manifest resources under this class's namespace and serves
 * their bytes by short name. The constructor filters the assembly's resource names by the
 * supported audio extensions and exposes the short names as a read-only collection.
 * TryToLoadSourceByName checks a case-insensitive cache first. On a miss it locks the cache and
 * calls TryGetSourceMap, which matches candidate full names against the resource list, reads the
 * matching stream into a byte array and returns it for caching.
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
    /// Read once per type. Both the constructor's listing and every lookup in TryGetSourceMap match
    /// against this same array.
    /// </summary>
    private static readonly string[] resourceNames = typeof(EmbeddedSoundLibrarySource).Assembly.GetManifestResourceNames();
    /// <summary>
    /// Keyed by the name as passed to the loader, so "Alert" and "alert" share one entry. Entries
    /// are only ever added here, never removed.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> filesMap = new(StringComparer.OrdinalIgnoreCase);
    private readonly ReadOnlyObservableCollection<string> sourceName;
        
    public EmbeddedSoundLibrarySource()
    {
        var nsPrefix = GetType().Namespace;
        var supportedExtensions = AudioExtensions();
        Log.Debug(() => $@"List of all resources: {resourceNames.DumpToString()}");
        // A short name drops the namespace prefix and the extension:
        // "TordaLor.Resources.Notifications.alert" plus an audio extension becomes "alert".
        // Resources with other extensions are not listed.
        var tmp = resourceNames.Select(x => new {InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace($"{nsPrefix}.", string.Empty))})
            .Where(x => supportedExtensions.Any(ext => string.Equals(ext, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(tmp));
        Log.Debug(() => $@"Initialized embedded sound library {nsPrefix}, sources: {tmp.DumpToString()}");
    }
        
    /// <summary>
    /// Built once in the constructor; this class never changes the collection afterwards.
    /// </summary>
    public override ReadOnlyObservableCollection<string> SourceName => sourceName;

    /// <summary>
    /// Returns true with the resource bytes, or false with key set to null. A cache hit returns
    /// without taking the lock; a miss loads the resource under a lock on filesMap and caches it.
    /// </summary>
    public override bool TryToLoadSourceByName(string name, out byte[] key)
    {
        Log.Debug(() => $"Trying to get file {name}, cache items: {filesMap.Count}");
        if (filesMap.TryGetValue(name, out key))
        {
            Log.Debug(() => $"Returning cached data for file {name}");
            return true;
        }

        Log.Debug(() => $"Cache doesn't contain information about {name}, loading...");
        lock (filesMap)
        {
            if (!TryGetSourceMap(name, out var value) || value == null)
            {
                Log.Warn(() => $"Failed to get resource with name {name}");
                key = default;
                return false;
            }
                
            Log.Debug(() => $"Loaded data for source {name}");
                
            // The indexer overwrites any entry another caller stored for the same name.
            filesMap[name] = value;
            key = value;
            return true;
        }
    }
        
    private bool TryGetSourceMap(string name, out byte[] bytes)
    {
        var nsPrefix = GetType().Namespace;
        var assembly = Assembly.GetExecutingAssembly();
        // Each string from WithExtensions(name) gets the namespace prefix, so candidates have the
        // same full form as the entries in resourceNames.
        var candidates = WithExtensions(name).Select(x => $"{nsPrefix}.{x}").ToArray();
        Log.Debug(() => $@"Trying to load file using candidates {candidates.DumpToString()}");
            
        string? sourceName = default;
        foreach (var resourceName in resourceNames)
        {
            foreach (var candidate in candidates)
            {
                if (string.Equals(candidate, resourceName, StringComparison.OrdinalIgnoreCase))
                {
                    // True only when the names match but differ in letter case.
                    if (resourceName != candidate)
                    {
                        Log.Debug(() => $@"Detected clause {resourceName} => {candidate}");
                    }

                    // The break leaves only the candidate loop. The scan over resourceNames goes
                    // on, so a later matching resource replaces an earlier one.
                    sourceName = resourceName;
                    break;
                }
            }
        }
            
        if (string.IsNullOrEmpty(sourceName))
        {
            Log.Debug(() => $"Failed to load resource with name {name}");
            bytes = null!;
            return false;
        }
            
        Log.Debug(() => $"Exact source name is '{sourceName}'");
            
        // Uses the name with its casing as stored in the assembly, taken from resourceNames rather
        // than from the caller's candidate.
        var sourceStream = assembly.GetManifestResourceStream(sourceName);

        if (sourceStream == null)
        {
            var allEmbedded = assembly.GetManifestResourceNames();
            Log.Debug(() => $"Source {sourceName} not found in embedded resources: {allEmbedded.DumpToString()}");
            bytes = null!;
            return false;
        }
            
        using (var sourceStreamReader = sourceStream)
        {
            // The buffer is sized to the stream's Length, so the whole resource comes back as one
            // array.
            var tmp = new byte[sourceStreamReader.Length];
            sourceStreamReader.Read(tmp, 0, tmp.Length);
            Log.Debug(() => $"Read source {sourceName}: {tmp.Length} bytes");
            bytes = tmp;
            return true;
        }
    }
}
