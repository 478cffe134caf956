/*
 * Exposes audio files embedded as manifest resources in the executing assembly as a named sound
 * library. The manifest resource names are captured once per process, and the constructor turns
 * those with an accepted extension into short names published through SourceName.
 * TryToLoadSourceByName serves bytes from a case-insensitive cache. On a miss it calls
 * TryToLoadUncachedSource under a lock, which maps the name to candidate resource names, finds a
 * case-insensitive manifest match and reads that stream whole. Only successful loads are cached.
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
    /// Read once per process; the constructor and every uncached load scan this same array rather
    /// than querying the assembly again.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
    private readonly ReadOnlyObservableCollection<string> sourceName;

    /// <summary>
    /// Keys compare ordinally ignoring case, so "Ping" and "ping" share one cache entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cachedSources =
        new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug("All resources:\n" + ResourceNames.DumpToString());
        }
            
        var ns = typeof(EmbeddedSoundLibrarySource).Namespace;
        // These entries are compared with Path.GetExtension results, which include the leading
        // dot, e.g. ".wav".
        var extensions = GetDefaultNames();
        // Removes every "{ns}." occurrence and then the extension, e.g.
        // "TordaLor.Resources.Notifications.ping.wav" becomes "ping".
        var names = ResourceNames.Select(x => new { SourceName = x, ResourceName = Path.GetFileNameWithoutExtension(x.Replace($"{ns}.", string.Empty)) })
            .Where(x => extensions.Any(ext => string.Equals(ext, Path.GetExtension(x.SourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.ResourceName)
            .ToArray();
        // The wrapped collection is never modified afterwards, so the published list is fixed at
        // construction.
        sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(names));
            
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{nameof(EmbeddedSoundLibrarySource)}: discovered audio sources {ns}.* {names.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceName;
        
    public override bool TryToLoadSourceByName(string resourceName, out byte[] data)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[TryToLoadSourceByName] Searching {resourceName} ({cachedSources.Count} already cached)");
        }

        // Fast path without the lock: cache hits return here.
        if (cachedSources.TryGetValue(resourceName, out data))
        {
            Log.Debug(() => $"Got cached audio source {resourceName}");
            return true;
        }

        Log.Debug($"[TryToLoadSourceByName] No cached source for {resourceName}");
        // Uncached loads run one at a time across all names.
        lock (cachedSources)
        {
            if (TryToLoadUncachedSource(resourceName, out var rawData) && rawData != null)
            {
                Log.Debug(() => $"[TryToLoadSourceByName] Cached source {resourceName}");
                cachedSources[resourceName] = rawData;
                data = rawData;
                return true;
            }

            // Failures are not stored, so a missing name is searched for again on each call.
            Log.Warn($"Failed to load audio source with name: {resourceName}");
            data = null;
            return false;
        }
    }

    private bool TryToLoadUncachedSource(string resourceName, out byte[] data)
    {
        var ns = typeof(EmbeddedSoundLibrarySource).Namespace;
        // Each name yielded gets the namespace prefix, e.g. "ping.wav" becomes
        // "TordaLor.Resources.Notifications.ping.wav".
        var candidates = GetNamesWithExtension(resourceName).Select(x => $"{ns}.{x}").ToArray();
        var assembly = Assembly.GetExecutingAssembly();

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Looking for resources {candidates.DumpToString()}");
        }

        string found = default;
        // The break below leaves only the candidate loop and the outer loop keeps going, so if
        // several resources match, the last one in ResourceNames is kept.
        foreach (var resource in ResourceNames)
        {
            foreach (var candidate in candidates)
            {
                if (!string.Equals(candidate, resource, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (resource != candidate && Log.IsDebugEnabled)
                {
                    Log.Debug($"Resource {resource} matches {candidate} only when ignoring case");
                }

                found = resource;
                break;
            }
        }
            
        if (string.IsNullOrEmpty(found))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"No valid resource fund for name: {resourceName}");
            }
            data = null;
            return false;
        }
            
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Load from assembly: {found}");
        }
            
        // The manifest's own spelling is passed rather than the candidate, since a match may
        // differ only in case.
        var audioSourceStream = assembly.GetManifestResourceStream(found);
        if (audioSourceStream == null)
        {
            Log.Debug($"Resource {found} is registered in manifest, but stream with such name doesn't exist. Available resource names: {assembly.GetManifestResourceNames().DumpToString()}");
            data = null;
            return false;
        }
            
        // Disposes the stream on every exit from this block.
        using (audioSourceStream)
        {
            // The buffer is sized from the stream's Length and filled with a single Read call.
            byte[] sourceData = new byte[audioSourceStream.Length];
            audioSourceStream.Read(sourceData, 0, sourceData.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Read {found} ({sourceData.Length} bytes)");
            }
            data = sourceData;
            return true;
        }
    }
}
