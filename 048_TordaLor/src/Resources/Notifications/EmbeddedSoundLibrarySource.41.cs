/*
 * Exposes the audio files embedded as manifest resources in the executing assembly as a sound
 * library, listing them by short name and loading their bytes on request. The constructor filters
 * the assembly's resource names once by supported audio extension and publishes the resulting
 * short names as a read-only observable list. TryToLoadSourceByName checks a case-insensitive
 * cache first. On a miss it locks the cache and calls TryGetResourceStream, which matches
 * namespace-prefixed candidate names against the resource list and reads the matched resource
 * fully into a byte array, which is then cached.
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
        /// Read once when the type initializes and shared by every instance; both the constructor
        /// filter and the lookup scan this array.
        /// </summary>
        private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

        private readonly ReadOnlyObservableCollection<string> sourceNames;

        /// <summary>
        /// Keys ignore case, so "Ping" and "ping" share one entry. Nothing removes entries, so each
        /// loaded sound stays in memory as long as the instance.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> cache =
            new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public EmbeddedSoundLibrarySource()
        {
            if (Log.IsDebugEnabled)
               Log.Debug($@"Available resources: {ResourceNames.DumpToString()}");

            // Replace strips every occurrence of this namespace plus a dot. A resource from
            // another namespace keeps its prefix, so "Other.beep.wav" becomes "Other.beep".
            var rootNamespace = GetType().Namespace;
            // Path.GetExtension returns the extension with its leading dot, so these entries only
            // match when written like ".wav".
            var supportedExtensions = SupportedAudioExtensions();
             // Short name is the resource name without the namespace prefix and extension, e.g.
             // "TordaLor.Resources.Notifications.ping.wav" becomes "ping". The extension filter
             // runs on the full resource name.
             var names = ResourceNames
                .Select(resourceName => new ResourceNameMap<string, string>(resourceName, Path.GetFileNameWithoutExtension(resourceName.Replace(rootNamespace + @".", string.Empty))))
                .Where(entry => supportedExtensions.Any(extension => string.Equals(extension, Path.GetExtension(entry.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(x => x.SourceName)
                .ToArray();

            // Built once and wrapped read-only, so the list never changes afterwards. If both
            // extensions are supported, "ping.wav" and "ping.mp3" produce two separate "ping"
            // entries.
            sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(names));
            if (Log.IsDebugEnabled)
               Log.Debug($@"Loaded resource list for namepace {rootNamespace}: {names.DumpToString()}");
        }

        public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

        public override bool TryToLoadSourceByName(string sourceName, out byte[] resourceData)
        {
            var result = false;
            if (Log.IsDebugEnabled)
               Log.Debug($@"Trying to load sound source {sourceName}, cacheContains={cache.Count}");
            // This read runs without the lock. ConcurrentDictionary throws on a null key, so a
            // null name fails here.
            if (cache.TryGetValue(sourceName, out resourceData))
            {
                if (Log.IsDebugEnabled)
                   Log.Debug($@"Sound source {sourceName} was in cache");
                return true;
            }

            if (Log.IsDebugEnabled)
               Log.Debug($@"Sound source {sourceName} wasn't cached - trying to load it");
            // The cache is not checked again inside the lock. Concurrent misses for one name each
            // read the resource, and the later write replaces the earlier one with the same bytes.
            lock (cache)
            {
                if (!TryGetResourceStream(sourceName, out var loadedData) || loadedData == null)
                {
                    Log.Warn($@"Unknown source name: {sourceName}");
                    resourceData = null;
                    return false;
                }
                
                if (Log.IsDebugEnabled)
                   Log.Debug($@"Caching source {sourceName}");
                cache[sourceName] = loadedData;
                resourceData = loadedData;
                result = true;
            }

            return result;
        }

        private bool TryGetResourceStream(string sourceName, out byte[] resourceData)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // Each supported file name gets the class namespace as a prefix. If the base returns
            // "ping.wav", the candidate is "TordaLor.Resources.Notifications.ping.wav".
            var candidateNames = GetSupportedFileNames(sourceName)
                .Select(x => $@"{GetType().Namespace}.{x}")
                .ToArray();
            if (Log.IsDebugEnabled)
               Log.Debug($@"Searching sound source with name {sourceName} among resources with extensions {candidateNames.DumpToString()}...");
            string matchedResource = null;
            // The break only leaves the candidate loop and the scan over resources continues. When
            // several resources match, the last one in ResourceNames wins.
            foreach (var resourceName in ResourceNames)
            {
                foreach (var candidateName in candidateNames)
                {
                    if (!string.Equals(candidateName, resourceName, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // This only logs when the match differs from the requested name in letter
                    // case.
                    if (resourceName != candidateName && Log.IsDebugEnabled)  
                       Log.Debug($@"{resourceName} matches requested {candidateName}");
                    matchedResource = resourceName;
                    break;
                }
            }

            if (string.IsNullOrEmpty(matchedResource))
            {
                if (Log.IsDebugEnabled)   
                   Log.Debug($@"Resource for sound source {sourceName} not found");
                resourceData = null;
                return false;
            }

            if (Log.IsDebugEnabled)
               Log.Debug($@"Loading resource {matchedResource}...");
            var stream = assembly.GetManifestResourceStream(matchedResource);
            if (stream == null)
            {
                // The names are queried again here only so the debug message can list them.
                var availableResources = assembly.GetManifestResourceNames();
                if (Log.IsDebugEnabled)
                    Log.Debug($@"Resource {matchedResource} not found, available resources: {availableResources.DumpToString()}");
                resourceData = null;
                return false;
            }

            using (stream)
            {
                // The buffer is sized from the stream's Length and filled by a single Read call
                // starting at offset zero.
                var buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                if (Log.IsDebugEnabled)
                   Log.Debug($@"Successfully loaded sound resource {matchedResource} of {buffer.Length} bytes");
                resourceData = buffer;
                return true;
            }
        }
    }
}
