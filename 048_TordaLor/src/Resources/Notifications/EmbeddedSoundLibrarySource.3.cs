/*
 * Serves notification sounds that are embedded as manifest resources in the executing assembly.
 * The constructor scans the resource list once, keeps names whose extension is in
 * GetDefaultExtensions, and exposes them, stripped of namespace prefix and extension, through
 * SourceName. TryToLoadSourceByName first checks a case-insensitive byte cache; on a miss it calls
 * TryLoadResource under a lock and caches any non-null result. TryLoadResource turns the requested
 * name into full resource names via GetCandidateFileNames, matches them against the resource list
 * ignoring case, and reads the matching stream into a byte array. Lookups that find nothing are
 * logged and return false with null data.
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
        /// Read once for the type; both the constructor's filtering and every TryLoadResource
        /// search use this same snapshot.
        /// </summary>
        private static readonly string[] AllResources = Assembly.GetExecutingAssembly().GetManifestResourceNames();
        
        /// <summary>
        /// Keys ignore case, so "Bell" and "bell" share one entry; cached arrays stay for the
        /// lifetime of this instance.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> CachedResources = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private readonly ReadOnlyObservableCollection<string> sourceNames;

        public EmbeddedSoundLibrarySource()
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}..ctor] Resources: {AllResources.DumpToString()}");
            }
            
            var libraryRootName = typeof(EmbeddedSoundLibrarySource).Namespace;
            var supportedExtensions = GetDefaultExtensions();
            // Example: "TordaLor.Resources.Notifications.Bell.wav" loses the
            // "TordaLor.Resources.Notifications." prefix, becoming "Bell.wav", and then "Bell".
            // The extension filter checks the full internal name, so resources of unsupported
            // types never appear.
            var availableResourceSounds = AllResources
                .Select(x => new
                {
                    InternalResourceName = x,
                    SourceName = Path.GetFileNameWithoutExtension(x.Replace($"{libraryRootName}.", string.Empty))
                })
                .Where(x => supportedExtensions.Any(ext => string.Equals(ext, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(x => x.SourceName)
                .ToArray();
            
            // The inner ObservableCollection is not kept anywhere, so the exposed list cannot
            // change after construction.
            sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(availableResourceSounds));
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}..ctor] {libraryRootName} resources: {availableResourceSounds.DumpToString()}");
            }
        }

        public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

        public override bool TryToLoadSourceByName(string sourceName, out byte[] data)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}] Trying to load {sourceName}... (cached items: {CachedResources.Count})");
            }

            // Lock-free fast path; reads on the concurrent dictionary are thread-safe and return
            // the previously loaded bytes.
            if (CachedResources.TryGetValue(sourceName, out data))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}] Got cached source {sourceName}");
                }
                return true;
            }
            
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}] Resource '{sourceName}' not cached yet");
            }
            
            // Serializes resource reads so only one thread loads a stream at a time.
            lock (CachedResources)
            {
                // Only non-null data counts as success and is stored in the cache.
                if (TryLoadResource(sourceName, out data) && data != null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}] Found resource by {sourceName}");
                    }
                    CachedResources[sourceName] = data;
                    return true;
                }
            }
            
            Log.Warn($"[{nameof(EmbeddedSoundLibrarySource)}] Failed to find resource {sourceName}");
            // Resets the out value so a false return never carries bytes from a failed attempt.
            data = null;
            return false;
        }

        private bool TryLoadResource(string sourceName, out byte[] data)
        {
            var executingAssembly = Assembly.GetExecutingAssembly();

            var namespaceName = typeof(EmbeddedSoundLibrarySource).Namespace;
            
            // Each candidate gets the namespace prefix to form a full manifest name, for example
            // "Bell.wav" becomes "TordaLor.Resources.Notifications.Bell.wav".
            var resourceNames = GetCandidateFileNames(sourceName)
                .Select(x => $"{namespaceName}.{x}")
                .ToArray();
            
            string resourceName = null;
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}.{nameof(TryLoadResource)}] All resources: {resourceNames.DumpToString()}");
            }
            // The break leaves only the inner loop, so if several resources match, the last
            // matching entry in AllResources is the one used.
            foreach (var internalResourceName in AllResources)
            {
                foreach (var resource in resourceNames)
                {
                    if (string.Equals(resource, internalResourceName, StringComparison.OrdinalIgnoreCase))
                    {
                        // Logs only when the match differs from the candidate in letter case.
                        if (internalResourceName != resource && Log.IsDebugEnabled)
                        {
                            Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}.{nameof(TryLoadResource)}] Matching embedded resource found {internalResourceName} | {resource}");
                        }
                        resourceName = internalResourceName;
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(resourceName))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}.{nameof(TryLoadResource)}] Failed to find matching embedded resource by {sourceName}");
                }
                data = null;
                return false;
            }
            
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}.{nameof(TryLoadResource)}] Loading embedded sound resource {resourceName}");
            }
            
            // resourceName comes from AllResources, so the stream is opened with the exact casing
            // the assembly stores.
            var stream = executingAssembly.GetManifestResourceStream(resourceName);
            if (stream == null)
            {
                var availableResources = executingAssembly.GetManifestResourceNames();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}.{nameof(TryLoadResource)}] Assembly doesn't have resource by internal resource name {resourceName}, available results: {availableResources.DumpToString()}");
                }
                data = null;
                return false;
            }

            using (stream)
            {
                // The buffer is sized from the stream's Length and filled by a single Read call;
                // the using block disposes the stream on every exit from this block.
                var result = new byte[stream.Length];
                stream.Read(result, 0, result.Length);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{nameof(EmbeddedSoundLibrarySource)}.{nameof(TryLoadResource)}] Found resource {resourceName}, loaded data length: {result.Length}");
                }
                data = result;
                return true;
            }
        }
    }
}
