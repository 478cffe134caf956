/*
 * Serves notification sounds that are embedded as manifest resources in the executing assembly.
 * The constructor lists the resource names once and keeps those whose extension the base type
 * supports. It exposes their short names through SourceName. TryToLoadSourceByName turns a name
 * into bytes: it reads the resource through TryLoadBytesFromAssembly on the first request and
 * caches the result in bytesByName. The cache is shared by all callers and keyed without regard to
 * case, so later requests for the same name in any casing skip the assembly.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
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
    internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
    {
        private readonly ReadOnlyObservableCollection<string> sourceNames;
        /// <summary>
        /// Entries are added only after a successful load and are never removed here.
        /// OrdinalIgnoreCase makes "Ding" and "ding" share one entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> bytesByName = new(StringComparer.OrdinalIgnoreCase);

        private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();

        [NotNull]
        private static readonly string[] ManifestResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

        public EmbeddedSoundLibrarySource()
        {
            Log.Debug(() => $@"[{nameof(EmbeddedSoundLibrarySource)}] Prepared for loading sounds: {ManifestResourceNames.DumpToString()}");
            var namespac = typeof(EmbeddedSoundLibrarySource).Namespace;
            ISet<string> supportedExtensions = GetSupportedExtensions();
            // Take a resource named TordaLor.Resources.Notifications.Sounds.ding.wav. Removing the
            // namespace prefix gives Sounds.ding.wav, and dropping the extension gives the source
            // name Sounds.ding. The extension test uses the full resource name, so .wav must be in
            // the supported set for the entry to stay.
            string[] filteredList = ManifestResourceNames
                .Select(resourceName => new
                {
                    InternalResourceName = resourceName,
                    SourceName = Path.GetFileNameWithoutExtension(resourceName.Replace(namespac + @".", string.Empty))
                })
                .Where(entry => supportedExtensions.Any(extension => string.Equals(extension, Path.GetExtension(entry.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(entry => entry.SourceName)
                .ToArray();
            sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(filteredList));

            Log.Debug(() => $@"[{namespac}.{nameof(EmbeddedSoundLibrarySource)}] Sounds loaded: {filteredList.DumpToString()}");
        }

        public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

        public override bool TryToLoadSourceByName(string sourceName, out byte[] bytes)
        {
            // Stays false and is returned only on the failure path.
            bool result = default;
            Log.Debug(() => $@"[{nameof(EmbeddedSoundLibrarySource)}] Trying to load sound resource: {sourceName}, count: {bytesByName.Count}");
            // Cached names are answered here by the concurrent dictionary without taking the lock.
            if (bytesByName.TryGetValue(sourceName, out bytes))
            {
                Log.Debug(() => $@"[{nameof(EmbeddedSoundLibrarySource)}] Found cached sound resource: {sourceName}");
                return true;
            }

            Log.Debug(() => $@"[{nameof(EmbeddedSoundLibrarySource)}] Resource is not cached, loading from assembly {sourceName}");

            // Assembly reads run one at a time under a lock on the dictionary. The cache is not
            // checked again inside the lock.
            lock (bytesByName)
            {
                // A null array counts as a failed load, so null is never stored in the cache.
                if (!TryLoadBytesFromAssembly(sourceName, out var data) || data == null)
                {
                    Log.Warn($@"[{nameof(EmbeddedSoundLibrarySource)}] Failed to load sound resource from assembly: {sourceName}");
                    bytes = null;
                    return result;
                }
                else
                {
                    Log.Debug(() => $@"[{nameof(EmbeddedSoundLibrarySource)}] Storing bytes in cache for resource: {sourceName}");
                    bytesByName[sourceName] = data;
                    bytes = data;
                    return true; // Successfully loaded and cached
                }
            }
        }

        private bool TryLoadBytesFromAssembly(string sourceName, out byte[] data)
        {
            var namespacePrefix = typeof(EmbeddedSoundLibrarySource).Namespace;
            var assembly = Assembly.GetExecutingAssembly();
            // Every allowed file-name variant is looked up under the Sounds folder of this
            // namespace and, for listed names that keep their folder part, directly under it.
            var filteredList = GetFileNameCandidates(sourceName)
                .SelectMany(fileName => new[] { namespacePrefix + @".Sounds." + fileName, namespacePrefix + @"." + fileName })
                .ToArray();
            Log.Debug(() => $@"[{nameof(EmbeddedSoundLibrarySource)}] Preparing to look in list: {filteredList.DumpToString()}...");

            string resourceName = null;
            // The inner break ends only the candidate loop, and the outer loop keeps scanning.
            // When several manifest names match, the last one in ManifestResourceNames wins.
            foreach (var name in ManifestResourceNames)
            {
                foreach (var shortName in filteredList)
                {
                    if (!string.Equals(shortName, name, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // Matching ignores case, so this branch runs only when the manifest name
                    // differs from the candidate in letter case. The manifest spelling is the one
                    // kept and opened.
                    if (name != shortName)
                    {
                        Log.Debug(() => $@"[{nameof(EmbeddedSoundLibrarySource)}] DISCOVERED subnamespace: {name} vs {shortName}");
                    }

                    resourceName = name;
                    break;
                }
            }
            
            // No candidate matched any manifest name, so nothing is opened.
            if (string.IsNullOrEmpty(resourceName))
            {
                Log.Debug(() => $@"[{nameof(EmbeddedSoundLibrarySource)}] Unable to discover the resource {sourceName} - couldn't find the resource path");
                data = null;
                return false;
            }
            Log.Debug(() => $@"[{nameof(EmbeddedSoundLibrarySource)}] Loading resource: {resourceName}...");
            
            using (var resStream = assembly.GetManifestResourceStream(resourceName))
            {
                if (resStream == null)
                {
                    // Lists the names again from the assembly, only for this log line.
                    var resourceNames = assembly.GetManifestResourceNames();
                    Log.Debug(() => $@"[{nameof(EmbeddedSoundLibrarySource)}] Unable to discover the resource {resourceName}, resources are: {resourceNames.DumpToString()}");
                    data = null;
                    return false;
                }

                // The buffer is sized from the stream length and filled by a single Read call.
                byte[] bytes = new byte[resStream.Length];
                resStream.Read(bytes, 0, bytes.Length);

                Log.Debug(() => $@"[{nameof(EmbeddedSoundLibrarySource)}] Successfully loaded resource {resourceName}, size: {bytes.Length}");
                data = bytes;
                return true;
            }
        }
    }
}
