/*
 * Publishes audio files embedded as manifest resources of the running assembly as a notification
 * sound library. The constructor takes the resource names, which are read once per process, strips
 * the namespace prefix and extension, keeps names whose extension is a supported audio format, and
 * exposes them as a fixed read-only list. TryToLoadSourceByName first checks a case-insensitive
 * byte cache. On a miss it calls TryToLoadSoundInternal under a lock, which builds
 * namespace-qualified candidate names, matches them against the resource list and reads the
 * matching stream into an array. Only successful loads are cached, so a missing name is searched
 * again on every call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Resources.Notifications
{
    internal sealed class EmbeddedSoundLibrary : NotificationLibrarySource, IEmbeddedSoundLibrarySource
    {
        private static readonly IFluentLog Logger = typeof(EmbeddedSoundLibrary).PrepareLogger();

        /// <summary>
        /// Read once during type initialization and shared by every instance, both for building the
        /// list of names and for lookups.
        /// </summary>
        private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

        private readonly ReadOnlyObservableCollection<string> sourceName;

        /// <summary>
        /// Keys compare ignoring case, so "Ping" and "ping" share one entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> soundsCache = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public EmbeddedSoundLibrary()
        {
            Logger.Debug(() => $"Embedded resources: {ResourceNames.DumpToString()}");

            // Resource names are the namespace, a dot and the file name, so this prefix is removed
            // for display and added back when loading.
            var ns = typeof(EmbeddedSoundLibrary).Namespace;

            var availableNotificationFileExtensions = GetSupportedAudioFormats();

            // Example: "TordaLor.Resources.Notifications.ping.wav" becomes "ping", and it is kept
            // only if ".wav" matches one of the supported formats, ignoring case.
            var sourceName = ResourceNames
                .Select(x => new {InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace($"{ns}.", string.Empty))})
                .Where(x => availableNotificationFileExtensions.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(x => x.SourceName)
                .ToArray();

            // Callers can observe the list but cannot change it, and nothing here modifies it
            // after construction.
            this.sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sourceName));

            Logger.Debug(() => $"Library: {ns}, sounds: {sourceName.DumpToString()}");
        }

        public override ReadOnlyObservableCollection<string> SourceName => sourceName;

        public override bool TryToLoadSourceByName(string sourceName, out byte[] sound)
        {
            Logger.Debug(() => $"Loading sourceName: {sourceName}, sounds in cache: {soundsCache.Count}");
            // Cache hits need no lock because the concurrent dictionary supports lock-free reads.
            if (soundsCache.TryGetValue(sourceName, out sound))
            {
                Logger.Debug(() => $"Found sourceName in cache: {sourceName}");

                return true;
            }

            Logger.Debug(() => $"Loading sourceName {sourceName} from resources");

            // Resource loading and cache writes run one thread at a time.
            lock (soundsCache)
            {
                // A null array counts as failure even if the internal call reports success, so
                // null is never cached.
                if (!TryToLoadSoundInternal(sourceName, out sound) || sound == null)
                {
                    Logger.Warn(() => $"Failed to load sounds from embedded resources: {sourceName}");
                    sound = null;
                    return false;
                }

                Logger.Debug(() => $"Found sourceName in resources, caching new entry: {sourceName}");
                soundsCache[sourceName] = sound;
            }

            return true;
        }

        private bool TryToLoadSoundInternal(string sourceName, out byte[] sound)
        {
            var ns = typeof(EmbeddedSoundLibrary).Namespace;
            // Each name from GetSupportedFileNames gets the namespace and a dot prepended to form
            // a full manifest resource name.
            var availableNotificationFileExtensions = GetSupportedFileNames(sourceName)
                .Select(x => $"{ns}.{x}")
                .ToArray();
            Logger.Debug(() => $"Searching sound for notification, availableNotificationFileExtensions: {availableNotificationFileExtensions.DumpToString()}");
            var currentAssembly = Assembly.GetExecutingAssembly();

            string soundLibraryEntryName = null;
            foreach (var resource in ResourceNames)
            {
                foreach (var candidate in availableNotificationFileExtensions)
                {
                    // Matching ignores case, so a request that differs only in letter case still
                    // finds the resource; the exact-case check below only adds a log line.
                    if (!string.Equals(candidate, resource, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    if (resource != candidate)
                    {
                        Logger.Debug(() => $"Resource {resource} matched candidate {candidate} ignoring case");
                    }

                    soundLibraryEntryName = resource;
                    break;
                }
            }

            // Still null when no candidate matched any resource name.
            if (string.IsNullOrEmpty(soundLibraryEntryName))
            {
                Logger.Debug(() => $"Failed to find audio clip by filter '{sourceName}' - not found among embedded resources");
                sound = null;
                return false;
            }

            Logger.Debug(() => $"Found notification resource: {soundLibraryEntryName}");

            // GetManifestResourceStream returns null when no resource has that name.
            var source = currentAssembly.GetManifestResourceStream(soundLibraryEntryName);
            if (source == null)
            {
                var names = currentAssembly.GetManifestResourceNames();
                Logger.Debug(() => $"Failed to load resource {soundLibraryEntryName}, available resources: {names.DumpToString()}");

                sound = null;
                return false;
            }

            using (source)
            {
                // The buffer size comes from the stream Length.
                var result = new byte[source.Length];
                source.Read(result, 0, result.Length);
                Logger.Debug(() => $"Loaded resource {soundLibraryEntryName} (data: {result.Length} bytes)");
                sound = result;
                return true;
            }
        }
    }
}
