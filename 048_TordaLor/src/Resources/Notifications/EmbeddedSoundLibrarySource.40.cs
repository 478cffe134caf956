/*
 * Exposes the sound files embedded in the assembly as a library of names and loads their bytes on
 * request. The constructor scans the manifest resource names once, keeps those with a supported
 * extension and publishes their bare names through SourceName. TryToLoadSourceByName first checks
 * a case-insensitive in-memory cache. On a miss it takes a lock on the cache, calls TryGetResource
 * to match the name to a manifest resource and read its stream, then stores the bytes for later
 * calls.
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
    /// Read once when the type is first used and shared by every instance; both the constructor
    /// scan and TryGetResource search this same array.
    /// </summary>
    private static readonly string[] Resources = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    /// <summary>
    /// Keys ignore case, so "Ding" and "ding" resolve to the same cached byte array.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);

    public EmbeddedSoundLibrarySource()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Embedded resources: {Resources.DumpToString()}");
        }

        var baseNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var supportedExtensions = GetSupportedExtensions();
        // Manifest names look like "<namespace>.Sound.<name>.<ext>"; stripping the prefix and
        // extension turns "TordaLor.Resources.Notifications.Sound.ding.wav" into "ding".
        var resources = Resources
            .Select(x => new { InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace(baseNamespace + ".Sound.", string.Empty)) })
            .Where(x => supportedExtensions.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();

        // The list is fixed at construction, and the read-only wrapper lets callers observe the
        // names but not change them.
        SourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(resources));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{baseNamespace}] Found {resources.DumpToString()}");
        }
    }

    public override ReadOnlyObservableCollection<string> SourceName { get; }

    public override bool TryToLoadSourceByName(string soundName, out byte[] result)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{soundName}] Trying to get value from source (total bytes in cache: {cache.Count})");
        }
        
        // A cache hit returns straight away, without taking the lock.
        if (cache.TryGetValue(soundName, out result))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"taken from cache: {soundName}");
            }
            return true;
        }
        
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{soundName}] Trying to extract embedded resource");
        }
        // Misses are extracted one at a time under this lock; the shared cache object serves as
        // the lock target.
        lock (cache)
        {
            byte[] result1;
            // A failed lookup and a null array are both treated as not found, and nothing is
            // cached, so a later call for the same name searches again.
            if (!(TryGetResource(soundName, out result1) && result1 != null))
            {
                Log.Warn($"Another thread added {soundName} to the cache, returning its value");
                result = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Embedded resource not found in cache, adding {soundName} to memory cache");
            }
            // The indexer replaces any existing entry for the key instead of throwing on a
            // duplicate.
            cache[soundName] = result1;

            result = result1;
            return true;
        }
    }

    private bool TryGetResource(string soundName, out byte[] result)
    {
        var resourceNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
        var currentAssembly = Assembly.GetExecutingAssembly();
        // Each name from GetCandidateFileNames is prefixed into a full manifest name; for example
        // a candidate "ding.wav" becomes "<namespace>.Sound.ding.wav".
        var candidates = GetCandidateFileNames(soundName).Select(x => resourceNamespace + ".Sound." + x).ToArray();

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Looking for {candidates.DumpToString()} as an embedded resource");
        }

        string resourceName = null;
        // Matching ignores case, but the exact manifest spelling is kept in resourceName, because
        // that spelling is what gets passed to GetManifestResourceStream.
        foreach (var resource in Resources)
        {
            foreach (var candidate in candidates)
            {
                if (!string.Equals(candidate, resource, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (resource != candidate)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Using resource: {resource}, target resource: {candidate}");
                    }
                }

                resourceName = resource;
                // This break leaves only the candidate loop and the outer loop keeps scanning, so
                // when several resources match, the last matching one in Resources is used.
                break;
            }
        }

        if (string.IsNullOrEmpty(resourceName))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Could not find {soundName} in supported embedded sound extensions");
            }
            result = null;
            return false;
        }

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Found {resourceName} as an embedded resource");
        }

        var extractedSound = currentAssembly.GetManifestResourceStream(resourceName);
        // GetManifestResourceStream returns null when no resource has that name; the names are
        // fetched again only for the debug message.
        if (extractedSound == null)
        {
            var resources = currentAssembly.GetManifestResourceNames();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Could not extract {resourceName} from embedded resources (available resources: {resources.DumpToString()})");
            }
            result = null;
            return false;
        }

        // The stream is disposed once its contents have been copied into the array.
        using (var mem = extractedSound)
        {
            // The buffer is sized from the stream's Length and filled by a single Read call.
            var buffer = new byte[mem.Length];
            mem.Read(buffer, 0, buffer.Length);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{resourceName}] Extracted embedded sound: {buffer.Length} bytes");
            }
            result = buffer;
            return true;
        }
    }
}
