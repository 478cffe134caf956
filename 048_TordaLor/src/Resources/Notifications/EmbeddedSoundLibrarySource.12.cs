/*
 * Exposes sound files embedded as manifest resources in the executing assembly as a named sound
 * library, reading their bytes on demand and caching them. At construction, each resource whose
 * extension is a supported sound format gets the class namespace prefix and its extension stripped
 * to form a source name. Loading by name checks a case-insensitive cache first. On a miss, it
 * builds candidate resource names, matches them against the assembly's resources ignoring case,
 * and reads the match into a byte array that is then cached. Failed loads are not cached, so each
 * retry searches again.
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
        private static readonly IFluentLog Logger = typeof(EmbeddedSoundLibrarySource).PrepareLogger();

        /// <summary>
        /// Captured once per type; both the constructor and TryOpenFile match against this
        /// snapshot.
        /// </summary>
        private static readonly string[] AvailableResources = Assembly.GetExecutingAssembly().GetManifestResourceNames();

        private readonly ReadOnlyObservableCollection<string> sourceNameSet;
        /// <summary>
        /// Keys ignore case, so "Ding" and "ding" share one entry; entries are kept for the
        /// object's lifetime.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);

        public EmbeddedSoundLibrarySource()
        {
            Logger.Debug(() => $"AvailableResources:\n{AvailableResources.DumpToString()}");

            var resourceNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
            var acceptedSoundFormats = GetSupportedExtensions();

            // Example: with the namespace TordaLor.Resources.Notifications and ".wav" supported,
            // "TordaLor.Resources.Notifications.Ding.wav" becomes "Ding". The extension filter
            // looks at the full resource name.
            var matchedSources = AvailableResources
                .Select(x => new
                {
                    InternalResourceName = x,
                    SourceName = Path.GetFileNameWithoutExtension(x.Replace(resourceNamespace + ".", string.Empty))
                })
                .Where(x => acceptedSoundFormats.Any(extension => string.Equals(extension, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(x => x.SourceName)
                .ToArray();
            
            // The list is built once here and is not changed afterwards.
            sourceNameSet = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(matchedSources));
            Logger.Debug(() => $"[SourceName: {resourceNamespace}] SourceName:\n{matchedSources.DumpToString()}");
        }

        public override ReadOnlyObservableCollection<string> SourceName => sourceNameSet;

        public override bool TryToLoadSourceByName(string sourceName, out byte[] content)
        {
            Logger.Debug(() => $"[SoundFileFactory:{sourceName}] Loading sound, count: {cache.Count}...");

            // This lookup runs without the lock, so cached sounds are returned without waiting on
            // other loads.
            if (cache.TryGetValue(sourceName, out content))
            {
                Logger.Debug(() => $"[SoundFileFactory:{sourceName}] Sound found in cache");
                return true;
            }

            Logger.Debug(() => $"[SoundFileFactory:{sourceName}] Cache miss, trying to open resource...");
            // Misses are serialized. The cache is not checked again inside the lock, so callers
            // that missed together each open the resource, and the later write replaces the
            // earlier one.
            lock (cache)
            {
                // A failed open returns false with null content and adds nothing to the cache.
                if (!TryOpenFile(sourceName, out var loadedContent) || loadedContent == null)
                {
                    Logger.Warn($"Found file in the cache on second try: {sourceName}");
                    content = null;
                    return false;
                }

                Logger.Debug(() => $"[{sourceName}] File opened, putting to cache");
                cache[sourceName] = loadedContent;
                content = loadedContent;
                return true;
            }
        }

        private bool TryOpenFile(string sourceName, out byte[] content)
        {
            var resourceNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
            var asm = Assembly.GetExecutingAssembly();
            // Prefixing with the namespace reverses the stripping done in the constructor.
            var candidates = GetCandidateFileNames(sourceName)
                .Select(x => $"{resourceNamespace}.{x}")
                .ToArray();

            Logger.Debug(() => $"Trying to load resource {candidates.DumpToString()}");

            string resourceName = null;
            // The break leaves only the inner loop, so scanning goes on, and the last resource
            // matching any candidate is the one selected.
            foreach (var availableResource in AvailableResources)
            {
                foreach (var candidate in candidates)
                {
                    if (!string.Equals(candidate, availableResource, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    if (availableResource != candidate)
                    {
                        Logger.Debug(() => $"Resource {availableResource} matched candidate {candidate} ignoring case");
                    }

                    resourceName = availableResource;
                    break;
                }
            }

            if (string.IsNullOrEmpty(resourceName))
            {
                Logger.Debug(() => $"Embedded source not found: {sourceName}");
                content = default;
                return false;
            }

            Logger.Debug(() => $"Selected resource: {resourceName}");
            
            // A null stream is handled separately from the name search, and the full resource list
            // is logged for comparison.
            var stream = asm.GetManifestResourceStream(resourceName);
            if (stream == null)
            {
                var names = asm.GetManifestResourceNames();
                Logger.Debug(() => $"Failed to get resource {resourceName} from the list:\n{names.DumpToString()}");
                content = default;
                return false;
            }
            
            using (stream)
            {
                // The buffer is sized from the stream length and filled with a single Read call.
                var buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                Logger.Debug(() => $"[OpenResource:{resourceName}] Loaded {buffer.Length} bytes");
                content = buffer;
            }

            return true;
        }
    }
}
