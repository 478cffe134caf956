/*
 * Serves notification sounds that are embedded as manifest resources in the executing assembly.
 * The constructor filters the assembly's resource names by supported extension and publishes them
 * as short names. TryToLoadSourceByName first looks in an in-memory cache. On a miss it resolves
 * the name to a resource under a lock, reads the whole resource and caches the bytes. Later
 * requests for the same name, in any letter casing, then get the cached array.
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
        private readonly ReadOnlyObservableCollection<string> sourceName;
        /// <summary>
        /// Keys compare case-insensitively, so "ding" and "Ding" share one entry. Only successful
        /// loads are stored.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> cachedResources = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Read once per type and shared by the constructor and by TryLoad's name matching.
        /// </summary>
        private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

        public EmbeddedSoundLibrarySource()
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($@"All known resources:
{ResourceNames.DumpToString()}");
            }
            // Resources are named by namespace plus file name, so this namespace is the prefix to
            // strip.
            var prefix = typeof(EmbeddedSoundLibrarySource).Namespace;
            var set = GetSupportedExtensions();
            // Removes every "prefix." occurrence and then the extension. If .wav were supported,
            // "TordaLor.Resources.Notifications.Ding.wav" becomes "Ding". A resource from another
            // namespace keeps its dotted path, for example "Other.Beep.wav" becomes "Other.Beep".
            var sourceName = ResourceNames
                .Select(x => new { PluginResourceName = x, AdjustedName = Path.GetFileNameWithoutExtension(x.Replace((prefix + "."), string.Empty)) })
                .Where(x => set.Any(item => string.Equals(item, Path.GetExtension(x.PluginResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(x => x.AdjustedName)
                .ToArray();
            this.sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sourceName));
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Internal mapping for the {prefix}:\n\t {sourceName.DumpToString()}");
            }
        }

        public override ReadOnlyObservableCollection<string> SourceName => sourceName;

        public override bool TryToLoadSourceByName(string name, out byte[] data)
        {            
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Trying to load sound {name}, cached resources count: {cachedResources.Count} ");
            }
            // Lock-free fast path: a hit returns the very array stored earlier.
            if (cachedResources.TryGetValue(name, out data))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Loaded sound from local memory cache: {name}");
                }
                return true;
            }
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Sound {name} was not found in local cache, locking the source and trying this one more time");
            }
            // Misses are handled one at a time. The resource is looked up and read again inside
            // the lock rather than taken from the cache.
            lock (cachedResources)
            {
                // A null result counts as a failure. Failures are not cached, so each later call
                // tries again.
                if (!TryLoad(name, out var loadedData) || loadedData == null)
                {
                    Log.Warn($"Failed to load sound {name}");
                    data = null;
                    return false;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Adding to cached resources: {name}");
                }
                cachedResources[name] = loadedData;
                data = loadedData;
                return true;
            }
        }

        private bool TryLoad(string resourceName, out byte[] resourceData)
        {
            var prefix = typeof(EmbeddedSoundLibrarySource).Namespace;
            var executingAssembly = Assembly.GetExecutingAssembly();
            // Builds one candidate per supported extension. For example, "Ding" gives
            // "TordaLor.Resources.Notifications.Ding" plus each extension.
            var aliases = GetFileNamesWithExtensions(resourceName).Select(x => $"{prefix}.{x}").ToArray();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Arguments, aliases: {aliases.DumpToString()}");
            }

            string internalResourceName = null;
            // The break only leaves the inner loop, so scanning continues and the last matching
            // resource in ResourceNames is the one used.
            foreach (var internalResource in ResourceNames)
            {
                foreach (var alias in aliases)
                {
                    if (!string.Equals(alias, internalResource, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // Logs only when the match differs from the candidate by letter case alone.
                    if (internalResource != alias)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"Found internal match: {internalResource} for {alias}");
                        }
                    }

                    internalResourceName = internalResource;
                    break;
                }
            }

            if (string.IsNullOrEmpty(internalResourceName))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[NOT FOUND] Can't find internal resource name for {resourceName}");
                }
                resourceData = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Internal resource name: {internalResourceName}");
            }
            // Returns null when no resource has that exact name. The caller then gets false.
            var resourceStream = executingAssembly.GetManifestResourceStream(internalResourceName);
            if (resourceStream == null)
            {
                var resourceNames = executingAssembly.GetManifestResourceNames();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[RESOURCE NOT FOUND] Found resource '{internalResourceName}'. Available resources: {resourceNames.DumpToString()}");
                }

                resourceData = null;
                return false;
            }

            using (var stream = resourceStream)
            {
                // The buffer is sized from the stream length and filled by one Read call.
                resourceData = new byte[stream.Length];
                stream.Read(resourceData, 0, resourceData.Length);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Loaded '{internalResourceName}' bytes, size: {resourceData.Length}");
                }

                return true;
            }
        }
    }
}
