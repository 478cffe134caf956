/*
 * Exposes audio files embedded as manifest resources in this assembly as a named sound library,
 * loading their bytes on demand and caching them. The constructor scans resource names once and
 * keeps those with a supported extension, stripped of the class namespace prefix and extension, as
 * the published source names. A lookup first checks a case-insensitive cache; on a miss it
 * resolves the name to a resource under a lock, reads the whole stream into a byte array and
 * caches it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications {

internal sealed class AssemblyEmbeddedNotificationsSource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource {
    private static readonly IFluentLog Log = typeof(AssemblyEmbeddedNotificationsSource).PrepareLogger();

    /// <summary>
    /// Read once per process and shared by every instance; used both for discovery in the
    /// constructor and for matching in TryToLoadSource.
    /// </summary>
    private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

    private readonly ReadOnlyObservableCollection<string> sourceNames;
    /// <summary>
    /// Keys ignore case, so "Ding" and "ding" share one cache entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> library = new(StringComparer.OrdinalIgnoreCase);

    public AssemblyEmbeddedNotificationsSource() {
        Log.Debug(() => $"All resources:\n\t{ResourceNames.DumpToString()}");
        var @namespace = typeof(AssemblyEmbeddedNotificationsSource).Namespace;
        ISet<string> audioFileExtensions = GetSupportedExtensions();
        // For example, "TordaLor.Resources.Notifications.alert.wav" becomes source name "alert",
        // while the extension filter checks the full resource name's ".wav".
        var soundNames = ResourceNames
            .Select(x => new { InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace($"{@namespace}.", string.Empty)) })
            .Where(x => audioFileExtensions.Any(extension => string.Equals(extension, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
            .Select(x => x.SourceName)
            .ToArray();
        sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(soundNames));
        Log.Debug(() => $"Search namespace {@namespace}, discovered embedded sounds:\n\t{soundNames.DumpToString()}");
    }

    public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

    public override bool TryToLoadSourceByName(string soundName, out byte[] wavSoundFile) {
        var result = false;
        Log.Debug(() => $"Trying to find sound {soundName}, cached sounds {library.Count}");

        // Fast path without the lock; a hit returns the cached array itself.
        if (library.TryGetValue(soundName, out wavSoundFile)) {
            Log.Debug(() => $"Found {soundName} in cache");
            return true;
        }

        Log.Debug(() => $"Could not find sound {soundName} in cache");

        // Only one load runs at a time, and the result is stored before the lock is released.
        lock (library)
        {
            if (TryToLoadSource(soundName, out var bytes) && bytes != null)
            {
                Log.Debug(() => $"Storing sound {soundName} into cache");

                library[soundName] = bytes;
                result = true;
                wavSoundFile = bytes;
            }
            else
            {
                Log.Warn($"Failed to load sound {soundName}");
                wavSoundFile = null;
            }
        }

        return result;
    }

    private bool TryToLoadSource(string soundName, out byte[] wavSoundFile) {
        var asm = GetType().Assembly;
        var @namespace = typeof(AssemblyEmbeddedNotificationsSource).Namespace;
        // Each file name from GetFileNamesWithExtensions gets the namespace prefix, producing full
        // resource names to compare against.
        var candidates = GetFileNamesWithExtensions(soundName).Select(x => $"{@namespace}.{x}").ToArray();

        Log.Debug(() => $"Searching for any of:\n\t[{candidates.DumpToString()}]");
        string resourceName = null;
        for (var i = 0; i < ResourceNames.Length; i++)
        {
            var resource = ResourceNames[i];
            // The break only leaves this inner loop and the outer loop keeps scanning, so if
            // several resources match, the last one in ResourceNames is chosen.
            for (var j = 0; j < candidates.Length; j++)
            {
                var candidate = candidates[j];
                if (string.Equals(candidate, resource, StringComparison.OrdinalIgnoreCase))
                {
                    // Logs only when the match differs from the candidate in letter case.
                    if (resource != candidate)
                    {
                        Log.Debug(() => $"Found `{resource}` <--> `{candidate}`");
                    }
                    resourceName = resource;
                    break;
                }
            }
        }
        if (string.IsNullOrEmpty(resourceName))
        {
            Log.Debug(() => $"Resource [{soundName}] not available");
            wavSoundFile = null;
            return false;
        }
        
        Log.Debug(() => $"Trying to load resource from stream {resourceName}");

        var stream = asm.GetManifestResourceStream(resourceName);
        if (stream == null) {
            var resourceNames = asm.GetManifestResourceNames();
            Log.Debug(() => $"Could not find sound resource [{resourceName}] from [{resourceNames.DumpToString()}]");
            wavSoundFile = null;
            return false;
        }

        using var streamHolder = stream;
        // The buffer is sized from the stream length and filled by a single Read call.
        var buffer = new byte[streamHolder.Length];
        streamHolder.Read(buffer, 0, buffer.Length);
        Log.Debug(() => $"Read sound resource [{resourceName}], buffer size: {buffer.Length}");
        wavSoundFile = buffer;
        return true;
    }
}
}
