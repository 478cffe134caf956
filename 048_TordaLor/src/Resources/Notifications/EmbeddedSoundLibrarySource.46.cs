/*
 * Exposes sound files embedded in the executing assembly as a library of named tracks. The
 * constructor builds a fixed list of track names from the assembly's manifest resource names.
 * TryToLoadSourceByName returns a track's bytes from a case-insensitive cache, or else finds and
 * reads the matching resource through ExtractResource. Bytes that load successfully stay cached in
 * the instance, so later requests for the same name skip the assembly read.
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
    /// Read once when the type is initialized and shared by every instance; both the track list and
    /// ExtractResource search this array.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    private readonly ReadOnlyObservableCollection<string> trackNamesReadOnly;
    /// <summary>
    /// Cache of loaded bytes keyed by track name; with the ignore-case comparer, "Ping" and "ping"
    /// share one entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> resources = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Found embedded sound resources: {ResourceNames.DumpToString()}");
        }
        var resourceNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var supportedExtensions = GetSupportedExtensions();
        // A track name is the resource name with the namespace prefix removed and its extension
        // dropped. For example "TordaLor.Resources.Notifications.ping.wav" becomes "ping". The
        // extension filter uses the full name, so unsupported files never appear.
        var trackNames = ResourceNames
            .Select(x => new {InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace($"{resourceNamespace}.", string.Empty))})
            .Where(x => supportedExtensions.Any(e => string.Equals(e, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        // The inner collection is not kept anywhere else, so the list is fixed after construction
        // and its change notifications never fire.
        trackNamesReadOnly = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(trackNames));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Discovered sound resources, ns: {resourceNamespace}, resources: {trackNames.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName => trackNamesReadOnly;

    public override bool TryToLoadSourceByName(string sourceName, out byte[] soundFile)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[Async] Loading sound file '{sourceName}'... loaded resources: {resources.Count}");
        }

        // Fast path taken without the lock; ConcurrentDictionary allows this read while another
        // thread is writing.
        if (resources.TryGetValue(sourceName, out soundFile))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Async] File was preloaded: {sourceName}");
            }

            return true;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[Async] Resource {sourceName} wasnt preloaded, trying to load...");
        }
        // Locking the dictionary means cache misses extract resources one at a time rather than in
        // parallel.
        lock (resources)
        {
            // A failed extraction leaves the cache untouched, so a later call for the same name
            // tries the assembly again.
            if (!ExtractResource(sourceName, out var fileData) || fileData == null)
            {
                Log.Warn($"[Async] Resource not found in embedded resources: {sourceName}");
                soundFile = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Async] Loaded file {sourceName}");
            }
            
            resources[sourceName] = fileData;
            soundFile = fileData;
            return true;
        }
    }

    private bool ExtractResource(string sourceName, out byte[] soundFile)
    {
        var resourceNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var assembly = Assembly.GetExecutingAssembly();
        // The candidate file names come from the base class. Each gets this type's namespace as a
        // prefix so it can be compared with full manifest resource names.
        var candidates = GetFileNameCandidates(sourceName).Select(x => $"{resourceNamespace}.{x}").ToArray();
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[Async] Target resources: {candidates.DumpToString()}...");
        }

        string sourceFile = default;
        foreach (var x in ResourceNames)
        {
            foreach (var candidate in candidates)
            {
                // Matching ignores case, but sourceFile keeps the resource's own spelling, because
                // GetManifestResourceStream looks up names with exact case.
                if (!string.Equals(candidate, x, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (x != candidate)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[Async] {x} is not equal to {candidate}");
                    }
                }

                sourceFile = x;
                // This break leaves only the candidate loop, so the scan carries on over the
                // remaining resource names and a later match replaces sourceFile.
                break;
            }
        }

        // Still null here when no resource name matched any candidate.
        if (string.IsNullOrEmpty(sourceFile))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Async] Match not found for {sourceName}");
            }
            soundFile = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[Async] Preparing resource stream {sourceFile}...");
        }
        var resourceStream = assembly.GetManifestResourceStream(sourceFile);
        if (resourceStream == null)
        {
            var resourceStreamNames = assembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Async] Failed to get stream for resource {sourceFile}, known streams: {resourceStreamNames.DumpToString()}");
            }
            soundFile = null;
            return false;
        }
        try
        {
            // The buffer is sized from the stream's Length and filled by a single Read call.
            var buffer = new byte[resourceStream.Length];
            resourceStream.Read(buffer, 0, buffer.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Async] Loaded resource {sourceFile}, bytes: {buffer.Length}");
            }
            soundFile = buffer;
            return true;
        }
        finally
        {
            // Disposed in finally so the stream is released even if allocating the buffer or
            // reading throws.
            resourceStream.Dispose();
        }
    }
}
