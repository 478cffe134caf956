/*
 * Lists the sound files embedded in this assembly under the namespace's "/Sounds/" folder and
 * loads their bytes on request, caching them by name. The constructor takes the static list of
 * manifest resource names, keeps those whose extension is one of the base's defaults and exposes
 * their bare names as a read-only collection. TryToLoadSourceByName checks the case-insensitive
 * cache first. On a miss it calls TryToLoadEmbeddedSource under a lock, which builds candidate
 * resource names, matches them against the manifest list ignoring case and reads the matched
 * stream into a byte array.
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

namespace TordaLor.Resources.Notifications
{
    internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
    {
        private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();

        /// <summary>
        /// Read once for the type, and both the constructor's listing and the per-name lookup match
        /// against this same array.
        /// </summary>
        private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

        private readonly ReadOnlyObservableCollection<string> sourceNames;
        /// <summary>
        /// Keys compare ignoring case, so "Ping" and "ping" share one cached array. Entries are
        /// only ever added, so each loaded sound stays in memory for the object's lifetime.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> loadedSources = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public EmbeddedSoundLibrary()
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Found resource names: {ResourceNames.DumpToString()}");
            }

            var rootNamespace = typeof(EmbeddedSoundLibrary).Namespace;
            var extensions = GetDefaultExtensions();
            // Strips the namespace and "./Sounds/" prefix, then the extension, so
            // "TordaLor.Resources.Notifications./Sounds/ping.wav" is listed as "ping".
            var embeddedSounds = ResourceNames.Select(resourceName => new EmbeddedResourceEntry<string, string>(resourceName, Path.GetFileNameWithoutExtension(resourceName.Replace($"{rootNamespace}./Sounds/", string.Empty))))
                      .Where(entry => extensions.Any(extension => string.Equals(extension, Path.GetExtension(entry.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                      .Select(entry => entry.SourceName)
                      .ToArray();
            sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(embeddedSounds));
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Found embedded sounds in namespace {rootNamespace}: {embeddedSounds.DumpToString()}");
            }
        }

        public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

        public override bool TryToLoadSourceByName(string sourceName, out byte[] resourceBytes)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Trying to load source {sourceName}, total bytes loaded: {loadedSources.Count}");
            }

            // A null sourceName makes TryGetValue throw ArgumentNullException instead of returning
            // false.
            if (loadedSources.TryGetValue(sourceName, out resourceBytes))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Successfully found cached source {sourceName}");
                }

                return true;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Failed to load from cache {sourceName}, loading...");
            }

            // The lock only lets one load run at a time. The cache is not checked again inside it,
            // so two callers that both missed load the resource in turn, and the later one
            // overwrites the entry.
            lock (loadedSources)
            {
                // Failures are not cached, so each later request for a missing name scans the
                // resources again and logs another warning.
                if (!TryToLoadEmbeddedSource(sourceName, out var buffer) || buffer == null)
                {
                    Log.Warn($"Failed to load embedded sound source: {sourceName}");
                    resourceBytes = null;
                    return false;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Successfully loaded source {sourceName}");
                }

                loadedSources[sourceName] = buffer;
                resourceBytes = buffer;
                return true;
            }
        }

        private bool TryToLoadEmbeddedSource(string sourceName, out byte[] resourceBytes)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var namespaceName = typeof(EmbeddedSoundLibrary).Namespace;
            // Each name from ChangeExtensions gets the same prefix the constructor strips, so a
            // listed name such as "ping" maps back to a full manifest name.
            var candidates = ChangeExtensions(sourceName).Select(candidate => $"{namespaceName}./Sounds/{candidate}").ToArray();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Found available sound sources: {candidates.DumpToString()}");
            }

            string resourceName = null;
            foreach (var sound in ResourceNames)
            {
                // The break leaves only this inner loop while the outer loop goes on, so when
                // several resources match, the last one in ResourceNames wins.
                for (var index = 0; index < candidates.Length; index++)
                {
                    var candidate = candidates[index];
                    if (string.Equals(candidate, sound, StringComparison.OrdinalIgnoreCase))
                    {
                        // True only when the two names differ in case alone, because the
                        // comparison above ignores case.
                        if (sound != candidate)
                        {
                            if (Log.IsDebugEnabled)
                            {
                                Log.Debug($"Found matching embedded sound: {sound} (requested {candidate})");
                            }
                        }

                        resourceName = sound;
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(resourceName))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Failed to map sound source {sourceName} to embedded resource - includes no matching names in embedded resources");
                }

                resourceBytes = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Mapped sound source to embedded resource {resourceName}");
            }

            var resourceStream = assembly.GetManifestResourceStream(resourceName);
            // GetManifestResourceStream returns null when no resource has that name. The full list
            // is fetched again only so it can be logged.
            if (resourceStream is null)
            {
                var resourceNames = assembly.GetManifestResourceNames();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Failed to open resource {resourceName} {resourceNames.DumpToString()}");
                }

                resourceBytes = null;
                return false;
            }

            using (var stream = resourceStream)
            {
                // The buffer is sized from the stream's Length, which the resource stream must
                // report.
                var buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Successfully found and loaded sound {resourceName}, size: {buffer.Length} bytes");
                }

                resourceBytes = buffer;
                return true;
            }
        }
    }
}
