/*
 * Exposes sound files embedded in the executing assembly as a sound library. The constructor lists
 * the names of resources with supported extensions, and TryToLoadSourceByName returns their bytes
 * on request. Names are matched without regard to case, both in the byte cache and when finding
 * the manifest resource. A first request reads the resource through TryToLoadFromEmbeddedResources
 * under a lock and stores the bytes in memoryCache, and later requests for the same name are
 * served from that cache. Resource names and listed names share the prefix of this type's
 * namespace plus ".Audio.".
 */
namespace TordaLor.Resources.Notifications
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using TordaLor.Audio.Services;
    using TordaLor.Logging;
    using TordaLor.Scaffolding;

    internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
    {
        private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();

        /// <summary>
        /// Read once when the type is initialized; both the name listing and the resource lookup
        /// scan this array rather than asking the assembly again.
        /// </summary>
        private static readonly string[] AllEmbeddedSources = Assembly.GetExecutingAssembly().GetManifestResourceNames();
        private readonly ReadOnlyObservableCollection<string> sourceName;

        /// <summary>
        /// Keys ignore case, so "Alert" and "alert" share one entry; values are the whole resource
        /// contents.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> memoryCache = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public EmbeddedSoundLibrarySource()
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Loading from AllEmbeddedSources, namespace: {AllEmbeddedSources.DumpToString()}");
            }
            
            var localNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;

            var possibleExtensions = GetSupportedExtensions();
            // Keeps only resources whose extension equals one from GetSupportedExtensions, ignoring case, and
            // lists them without the namespace prefix and extension. Example:
            // "TordaLor.Resources.Notifications.Audio.alert.wav" becomes "alert".
            var sounds = AllEmbeddedSources.Select(x => new
            {
                InternalResourceName = x,
                SourceName = Path.GetFileNameWithoutExtension(x.Replace(localNamespace + ".Audio.", string.Empty))
            }).Where(x => possibleExtensions.Any(extension => string.Equals(extension, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase))).Select(x => x.SourceName).ToArray();
            // The inner ObservableCollection is not kept anywhere else, so the list stays fixed
            // once the constructor ends.
            sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sounds));

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Got embedded sounds in namespace {localNamespace}: {sounds.DumpToString()}");
            }
        }

        /// <summary>
        /// Returns the names built in the constructor, each without the namespace prefix or
        /// extension.
        /// </summary>
        public override ReadOnlyObservableCollection<string> SourceName => sourceName;

        public override bool TryToLoadSourceByName(string name, out byte[] resourceData)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Loading sound {name} (cache size: {memoryCache.Count})");
            }

            // The cache is read without the lock; a null name throws here because the dictionary
            // rejects null keys.
            if (memoryCache.TryGetValue(name, out resourceData))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Memory is cached sound: {name}");
                }

                return true;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Trying to load from AllEmbeddedSources {name}...");
            }

            var result = false;
            // Serializes resource reads across threads. A thread that missed the cache before
            // another finished loading still reads the resource again and overwrites the entry.
            lock (memoryCache)
            {
                // A failed load leaves the cache unchanged, so a later call with the same name
                // tries the resources again.
                if (!TryToLoadFromEmbeddedResources(name, out var fileBytes) || fileBytes == null)
                {
                    Log.Warn($"Unknown embedded sound resource name: {name}");
                    resourceData = null;
                    return false;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Got data from embedded, storing in memory cache: {name}");
                }

                memoryCache[name] = fileBytes;
                resourceData = fileBytes;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// https://stackoverflow.com/questions/17657103/how-to-get-embedded-resource-text-file-from-a-console-application
        /// </summary>
        private bool TryToLoadFromEmbeddedResources(string name, [MaybeNullWhen(false)] out byte[] resourceData)
        {
            var assembly = Assembly.GetExecutingAssembly();

            // Each candidate from GetFileNamesWithExtensions gets the same namespace and ".Audio." prefix that the
            // constructor strips.
            var complitePath = GetFileNamesWithExtensions(name).Select(x => $"{typeof(EmbeddedSoundLibrarySource).Namespace}.Audio.{x}").ToArray();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Embedded resources: {complitePath.DumpToString()}");
            }

            string resourceName = null;
            // The break below leaves only the inner loop, so scanning goes on and, if several
            // resources match, the last one in manifest order is used.
            foreach (var embeddedSound in AllEmbeddedSources)
            {
                foreach (var path in complitePath)
                {
                    if (string.Equals(path, embeddedSound, StringComparison.OrdinalIgnoreCase))
                    {
                        // Logs only when the match differed in case from the candidate.
                        if (embeddedSound != path && Log.IsDebugEnabled)
                        {
                            Log.Debug($"Resource name for {embeddedSound} == {path}");
                        }
                        resourceName = embeddedSound;
                        break;
                    }
                }
            }

            // Reached when no candidate equals any manifest resource name.
            if (string.IsNullOrEmpty(resourceName))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Sound {name} is not registered in embedded sources");
                }

                resourceData = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Resource name: {resourceName}");
            }

            // A null result means the assembly has no resource of that name, even though the name
            // was found in the cached list.
            var file = assembly.GetManifestResourceStream(resourceName);

            if (file == null)
            {
                var names = assembly.GetManifestResourceNames();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Embedded File {resourceName} not found in resources {names.DumpToString()}.");
                }

                resourceData = null;
                return false;
            }

            using (file)
            {
                // The buffer is sized from the stream length and filled by a single Read call; the
                // stream is disposed on return.
                var buffer = new byte[file.Length];
                file.Read(buffer, 0, buffer.Length);

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[Resource {resourceName}] Received raw data with length: {buffer.Length}");
                }

                resourceData = buffer;

                return true;
            }
        }
    }
}
