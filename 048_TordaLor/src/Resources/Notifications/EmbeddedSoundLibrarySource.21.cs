/*
 * Exposes sound files embedded in the executing assembly as a named sound library. The constructor
 * scans the manifest resources once, keeps those with a supported extension, and publishes their
 * short names as a read-only collection. Loading by name checks a case-insensitive byte cache
 * first. On a miss it matches the name against the resource list, reads the whole resource into a
 * byte array and caches it.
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
    internal sealed class EmbeddedSoundLibrarySource : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource, ISoundLibrarySource
    {
        private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrarySource).PrepareLogger();
        /// <summary>
        /// Read once per process and shared by every instance; used both to build the listed names
        /// and to resolve names when loading.
        /// </summary>
        private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

        private readonly ReadOnlyObservableCollection<string> sources;
        /// <summary>
        /// Keys compare ignoring case, so "Ping" and "ping" share one cached entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> cache = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public EmbeddedSoundLibrarySource()
        {
            Log.Debug(nameof(ResourceNames) + @":" + ResourceNames.DumpToString());
            var resourceNamespace = typeof(EmbeddedSoundLibrarySource).Namespace;
            var extensions = GetDefaultExtensions();

            // Strips the namespace prefix and the extension to get the listed name. For example,
            // "TordaLor.Resources.Notifications.ping.wav" becomes "ping". Only resources with a
            // supported extension are kept.
            var sounds = ResourceNames
                .Select(x => new ResourceAlias<string, string>(x, Path.GetFileNameWithoutExtension(x.Replace(resourceNamespace + '.', string.Empty))))
                .Where(x => extensions.Any(extension => string.Equals(extension, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(x => x.SourceName)
                .ToArray();

            // Wrapped once here and never changed afterwards, so the listed names are fixed for
            // the instance's lifetime.
            sources = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sounds));
            Log.Debug(() => $@"{resourceNamespace} initialized with sounds {sounds.DumpToString()}");
        }

        public override ReadOnlyObservableCollection<string> SourceName => sources;

        public override bool TryToLoadSourceByName(string name, out byte[] content)
        {
            var result = false;

            Log.Debug(() => $@"Loading ""{name}"", entries in cache({cache.Count})");
            // Fast path without the lock; a hit returns the cached array directly.
            if (cache.TryGetValue(name, out content))
            {
                Log.Debug(() => $@"File {name} loaded from cache");
                return true;
            }

            Log.Debug(() => $@"File {name} not found in cache, loading from assembly");

            // Misses are serialized, but the cache is not re-checked inside the lock, so callers
            // that all missed for the same name each read the resource, and the last write
            // replaces the entry.
            lock (cache)
            {
                // A null result also counts as not found, so null is never stored in the cache.
                if (!TryToLoadByResourceName(name, out var outputPath) || outputPath == null)
                {
                    Log.Warn($@"File {name} not found");
                    content = null;
                    return false;
                }

                Log.Debug(() => $@"Found internal resource {name}");

                cache[name] = outputPath;
                content = outputPath;
                result = true;
            }

            return result;
        }

        private bool TryToLoadByResourceName(string name, out byte[] content)
        {
            var namespacePrefix = typeof(EmbeddedSoundLibrarySource).Namespace;
            // Each path from GetPathsWithExtension is prefixed with this class's namespace to form
            // a full manifest resource name, matching how the constructor stripped that prefix.
            var candidateNames = GetPathsWithExtension(name).Select(path => $@"{namespacePrefix}.{path}").ToArray();
            Log.Debug(() => $@"Supported extensions: {candidateNames.DumpToString()}");

            var executingAssembly = Assembly.GetExecutingAssembly();

            string? resourceName = null;
            // The break leaves only the inner loop, so the outer scan continues and the last
            // resource that matches any candidate is the one chosen.
            foreach (var internalName in ResourceNames)
            {
                foreach (var test in candidateNames)
                {
                    if (!string.Equals(test, internalName, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // Matching ignores case, but the resource's own spelling is kept for the
                    // stream lookup below.
                    if (internalName != test)
                    {
                        Log.Debug(() => $@"Resource name case mis-match: {internalName}(internal) vs {test}(incoming), choosing internal");
                    }

                    resourceName = internalName;
                    break;
                }
            }

            // Reached when no resource name matched any candidate, including when the requested
            // name has no supported extension.
            if (string.IsNullOrEmpty(resourceName))
            {
                Log.Debug(() => $@"Failed to load resource by name: ""{name}"", no such resource");
                content = null;
                return false;
            }

            Log.Debug(() => $@"Loading internal resource {resourceName}");

            var resourceStream = executingAssembly.GetManifestResourceStream(resourceName);
            if (resourceStream == null)
            {
                var names = executingAssembly.GetManifestResourceNames();
                Log.Debug(() => $@"Embedded resource({resourceName}) not found, available: {names.DumpToString()}");
                content = null;
                return false;
            }

            using (var rs = resourceStream)
            {
                // The buffer is sized from the stream length and filled with a single Read call.
                var cb = new byte[rs.Length];
                rs.Read(cb, 0, cb.Length);
                Log.Debug(() => $@"Resource({resourceName}) loaded: {cb.Length} bytes");
                content = cb;
                return true;
            }
        }
    }
}
