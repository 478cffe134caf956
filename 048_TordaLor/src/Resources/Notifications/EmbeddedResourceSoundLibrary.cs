/*
 * Exposes the sounds embedded as manifest resources under this namespace's Sounds folder as a
 * named sound library. The constructor filters the assembly's resource names by the base class's
 * supported extensions and publishes the bare file names through SourceName. TryToLoadSourceByName
 * checks a case-insensitive byte cache first. On a miss it resolves the name to a manifest
 * resource through TryGetResourceStream, reads the resource into an array and caches it.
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
    internal sealed class EmbeddedResourceSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
    {
        private static readonly IFluentLog Log = typeof(EmbeddedResourceSoundLibrary).PrepareLogger();

        /// <summary>
        /// Read once per process and shared by all instances; both the constructor and the lookup
        /// scan this array.
        /// </summary>
        private static readonly string[] ManifestResourceNames = Assembly.GetExecutingAssembly()
            .GetManifestResourceNames();

        private readonly ReadOnlyObservableCollection<string> sourceName;

        /// <summary>
        /// Keys ignore case, so "Ping" and "ping" share one entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> sourceCache =
            new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public EmbeddedResourceSoundLibrary()
        {
            Log.Debug(() => $"Embedded sounds library: {ManifestResourceNames.DumpToString()}");
            var assemblyNamespacePath = GetType().Namespace;
            var classExtensions = GetSupportedExtensions();
            // Example: "TordaLor.Resources.Notifications.Sounds.ping.wav" loses the namespace and
            // ".Sounds." prefix, then its extension, giving "ping". It is kept only if ".wav"
            // matches a supported extension, ignoring case.
            var allExportedSounds = ManifestResourceNames
                .Select(x => new ResourceNameMapping<string, string>(
                    x, Path.GetFileNameWithoutExtension(x.Replace(assemblyNamespacePath + ".Sounds.", string.Empty))))
                .Where(x => classExtensions.Any(ext => string.Equals(ext, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(x => x.SourceName)
                .ToArray();
            sourceName = new(new ObservableCollection<string>(allExportedSounds));
            Log.Debug(() => $"Embedded sounds registry ({assemblyNamespacePath}): {allExportedSounds.DumpToString()}");
        }

        /// <summary>
        /// The collection is filled once in the constructor, and nothing here adds to it later.
        /// </summary>
        public override ReadOnlyObservableCollection<string> SourceName => sourceName;

        public override bool TryToLoadSourceByName(string soundName, out byte[] data)
        {
            Log.Debug(() => $"Prechaching sound: {soundName}, cache size: {sourceCache.Count}");
            if (sourceCache.TryGetValue(soundName, out data))
            {
                Log.Debug(() => $"Sound found in cache: {soundName}");
                return true;
            }
                
            Log.Debug(() => $"Sound {soundName} not in cache yet, processing it");
            // The cache check above runs outside the lock, so two callers that miss at the same
            // time each load the resource, one after the other, and the indexer assignment keeps
            // the later array.
            lock (sourceCache)
            {
                // A null array is treated like a missing resource, so no null value enters the
                // cache.
                if (!TryGetResourceStream(soundName, out var resourceData) || resourceData == null)
                {
                    Log.Warn($"Failed to find embedded sound with name {soundName}");
                    data = null;
                    return false;
                }
                        
                Log.Debug(() => $"Caching processed sound: {soundName}");
                sourceCache[soundName] = resourceData;
                data = resourceData;
                return true;
            }
        }

        private bool TryGetResourceStream(string soundName, out byte[] data)
        {
            // Candidate file names come from the base class, and each gets the same namespace and
            // ".Sounds." prefix the constructor strips.
            var nameWithNamespace = GetFileNamesWithExtensions(soundName);
            var assemblyNamespacePath = GetType().Namespace;

            var resourceNameWithNamespace = nameWithNamespace.Select(x => assemblyNamespacePath + ".Sounds." + x).ToArray();
            Log.Debug(() => $"Resolving sound with resources: {resourceNameWithNamespace.DumpToString()}");
            var assembly = Assembly.GetExecutingAssembly();
            string resourceName = null;
            foreach (var x in ManifestResourceNames)
            {
                foreach (var y in resourceNameWithNamespace)
                {
                    // The break leaves only the inner loop, so scanning continues and a later
                    // manifest name that also matches replaces the earlier one.
                    if (string.Equals(y, x, StringComparison.OrdinalIgnoreCase))
                    {
                        // This line is logged only when the match differs in letter case.
                        if (x != y && Log.IsDebugEnabled)
                        {
                            Log.Debug($"Match -> source name: {x} title w extension: {y}");
                        }
                        resourceName = x;
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(resourceName))
            {
                Log.Debug($"Resource not found for {soundName}");
                data = default;
                return false;
            }

            Log.Debug(() => $"Resource found: {resourceName}");
            using var stream = assembly.GetManifestResourceStream(resourceName);
            if (stream == null)
            {
                var resourceNames = assembly.GetManifestResourceNames();
                Log.Debug(() => $"Failed to get manifest resource stream (name: {resourceName}), available resources: {resourceNames.DumpToString()}");
                data = null;
                return false;
            }
            // The buffer is sized from the stream's length and handed back to the caller, which
            // stores it in the cache.
            var result = new byte[stream.Length];
            stream.Read(result, 0, result.Length);
            Log.Debug(() => $"File {resourceName} loaded {result.Length} bytes");
            data = result;
            return true;
        }
    }
}
