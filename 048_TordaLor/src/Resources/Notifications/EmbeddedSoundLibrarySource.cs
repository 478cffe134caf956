/*
 * Serves notification sounds stored as manifest resources in the executing assembly. The
 * constructor scans the resource names once. It keeps those whose extension matches an entry
 * returned by GetDefaultSourceNames and exposes them as bare sound names. TryToLoadSourceByName
 * answers from a case-insensitive cache when it can. Otherwise, under a lock, TryGetData builds
 * candidate resource names from the class namespace and GetNamesWithExtension, matches them
 * against the manifest ignoring case, and reads the resource into a byte array, which is then
 * cached.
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
    internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
    {
        private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
        /// <summary>
        /// Read once per process; the constructor's name list and every TryGetData lookup match
        /// against this same array.
        /// </summary>
        private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

        private readonly ReadOnlyObservableCollection<string> sourceNames;
        /// <summary>
        /// Keys compare ignoring case, so "Alert" and "alert" share one cached entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> sourceCache = new(StringComparer.OrdinalIgnoreCase);

        public EmbeddedSoundLibrarySource()
        {
            Log.Debug(() => $"Available resources list: {ResourceNames.DumpToString()}");
            var ns = typeof(EmbeddedSoundLibrarySource).Namespace;
            var extensions = GetDefaultSourceNames();
            // Maps each manifest name to a sound name by removing the namespace prefix and the
            // extension, e.g. "TordaLor.Resources.Notifications.alert.wav" becomes "alert". Only
            // resources whose extension matches an entry of GetDefaultSourceNames, ignoring case,
            // are kept.
            var names = ResourceNames
                .Select(x => new ResourceMapping<string, string>(x, Path.GetFileNameWithoutExtension(x.Replace(ns + ".", string.Empty))))
                .Where(x => extensions.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(x => x.SourceName)
                .ToArray();
            // The inner ObservableCollection is not kept in a field, so the list stays as built
            // here.
            sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(names));
            Log.Debug(() => $"[{ns}] Loaded names: {names.DumpToString()}");
        }

        /// <summary>
        /// Returns the same collection instance on every call.
        /// </summary>
        public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

        public override bool TryToLoadSourceByName(string sourceName, out byte[] data)
        {
            Log.Debug(() => $"[{nameof(EmbeddedSoundLibrarySource)}] Trying to retrieve audio from embedded resource {sourceName}... (cachedItems: {sourceCache.Count})");
            // This lookup runs without the lock, which ConcurrentDictionary allows alongside the
            // writes made under the lock.
            if (sourceCache.TryGetValue(sourceName, out data))
            {
                Log.Debug(() => $"[EmbeddedSoundLibrarySource] Found audio resource in cache for {sourceName}");
                return true;
            }

            Log.Debug(() => $"[{nameof(EmbeddedSoundLibrarySource)}] Resource '{sourceName}' is not found in cache, retrieving it");
            // Misses load one at a time. Two threads missing the same name can both load it, and
            // the second simply replaces the cached entry.
            lock (sourceCache)
            {
                if (!TryGetData(sourceName, out var value) || value == null)
                {
                    Log.Warn(() => $"[EmbeddedSoundLibrarySource] Failed to retrieve audio for {sourceName}");
                    // Failures are not cached, so a later call for the same name searches the
                    // manifest again.
                    data = default;
                    return false;
                }

                Log.Debug(() => $"[{nameof(EmbeddedSoundLibrarySource)}] Updating audio resource cache for {sourceName}");
                sourceCache[sourceName] = value;
                data = value;
                return true;
            }
        }

        private bool TryGetData(string sourceName, out byte[] data)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // Each candidate is the namespace plus a dot plus a file name, the same prefix the
            // constructor strips from manifest names.
            var candidateNames = GetNamesWithExtension(sourceName)
                .Select(x => GetType().Namespace + "." + x)
                .ToArray();

            Log.Debug(() => $"[{nameof(EmbeddedSoundLibrarySource)}] Candidates for sound {sourceName}: {candidateNames.DumpToString()}");

            string resource = default;
            // The break leaves only the inner loop, so the scan continues. If several manifest
            // entries match, the last one in ResourceNames is used.
            foreach (var option in ResourceNames)
            {
                foreach (var canditate in candidateNames)
                {
                    if (string.Equals(canditate, option, StringComparison.OrdinalIgnoreCase))
                    {
                        // Logged only when the names are equal ignoring case but differ in case.
                        if (option != canditate)
                        {
                            Log.Debug(() => $"[EmbeddedSoundLibrarySource] '{option}' == '{canditate}'");
                        }
                        resource = option;
                        break;
                    }
                }
            }
            
            if (string.IsNullOrEmpty(resource))
            {
                Log.Debug(() => $"[EmbeddedSoundLibrarySource] No one candidate from {candidateNames.DumpToString()} exists in manifest for {sourceName}");
                data = default;
                return false;
            }

            Log.Debug(() => $"[EmbeddedSoundLibrarySource] Found resource item {resource} for {sourceName}");
            // The manifest's own spelling is used, not the candidate's, so the stream is requested
            // by the exact stored name.
            var stream = assembly.GetManifestResourceStream(resource);
            if (stream == null)
            {
                var resourceNames = assembly.GetManifestResourceNames();
                Log.Debug(() => $"[EmbeddedSoundLibrarySource] Failed to read audio resource {resource} for {sourceName}, available resources: {resourceNames.DumpToString()}");
                data = default;
                return false;
            }

            using (stream)
            {
                // The buffer is sized to the whole resource length.
                data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);
                Log.Debug(() => $"[EmbeddedSoundLibrarySource] Found audio resource {resource}, probing={data.Length}");
                return true;
            }
        }
    }
}
