/*
 * Exposes the sound files embedded as manifest resources in the executing assembly as a named
 * sound source. The constructor scans the resource names once. It keeps the names whose extension
 * matches an entry from CreateDefaultNameSet, with the class namespace prefix and the extension
 * stripped, and publishes them as a read-only observable list. TryToLoadSourceByName serves bytes
 * from a case-insensitive cache; on a miss it calls TryToLoadAudioSource under a lock to find and
 * read the resource, then caches it. Failed loads are not cached, so each later request for that
 * name tries again.
 */
namespace TordaLor.Resources.Notifications
{
    using TordaLor.Audio.Services;
    using TordaLor.Logging;
    using TordaLor.Scaffolding;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.IO;

    internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource, ISoundLibrarySource
    {
        private readonly ReadOnlyObservableCollection<string> sourceName;
        /// <summary>
        /// Keyed ignoring case, so "Ping" and "ping" share one entry; only successful loads are
        /// ever stored here.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> loadedSources = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();

        /// <summary>
        /// Read once when the type is first used and shared by every instance; both the constructor
        /// and the resource lookup search this list.
        /// </summary>
        private static readonly string[] Names = Assembly.GetExecutingAssembly().GetManifestResourceNames();

        public EmbeddedSoundLibrary()
        {
            var names = Names;
            Log.Debug(() => $"Available sounds names: {names.DumpToString()}");
            
            var ns = typeof(EmbeddedSoundLibrary).Namespace;
            var extensions = CreateDefaultNameSet();
            // Example: with this namespace, "TordaLor.Resources.Notifications.Ping.wav" becomes
            // "Ping", kept only if its extension equals a default entry ignoring case.
            var internalResourceNames = names
                .Select(x => new { InternalResourceName = x, SourceName = Path.GetFileNameWithoutExtension(x.Replace(ns + ".", string.Empty)) })
                .Where(x => extensions.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(x => x.SourceName)
                .ToArray();

            sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(internalResourceNames));
            Log.Debug(() => $"Registered isolated storage (namespace={ns}, values={internalResourceNames.DumpToString()}");
        }

        public override ReadOnlyObservableCollection<string> SourceName => sourceName;

        public override bool TryToLoadSourceByName(string sourceName, out byte[] data)
        {
            Log.Debug(() => $"Checking {sourceName}, requests count: {loadedSources.Count}");
            // A cache hit returns the stored array without taking the lock.
            if (!loadedSources.TryGetValue(sourceName, out data))
            {
                Log.Debug(() => $"Loading {sourceName}");
                byte[] loadedData;

                // Loads for all names on this instance run one at a time; the cache is not checked
                // again inside the lock.
                lock (loadedSources)
                {
                    if (TryToLoadAudioSource(sourceName, out loadedData) && loadedData != null)
                    {
                        Log.Debug(() => $"Caching {sourceName}");

                        loadedSources[sourceName] = loadedData;
                        data = loadedData;
                        return true;
                    }

                    Log.Warn($"Failed to load source {sourceName}");
                }
                
                // The out value is reset so a failed lookup never hands back a stale array.
                data = null;
                return false;
            }

            Log.Debug(() => $"Source {sourceName} was cached");
            return true;
        }

        private bool TryToLoadAudioSource(string sourceName, out byte[] result)
        {
            var ns = typeof(EmbeddedSoundLibrary).Namespace;
            // Each candidate file name is prefixed with the namespace to form a full manifest
            // resource name.
            var names = CreateNameSetWithExtension(sourceName).Select(x => $"{ns}.{x}").ToArray();

            var assembly = Assembly.GetExecutingAssembly();
            Log.Debug(() => $"Resource names: {names.DumpToString()})");

            string name = null;
            // The break only leaves the inner loop, so if several resources match, the last one in
            // Names wins.
            foreach (var manifestResourceName in Names)
            {
                foreach (var sourceNameFileName in names)
                {
                    if (string.Equals(manifestResourceName, sourceNameFileName, StringComparison.OrdinalIgnoreCase))
                    {
                        // Matching ignores case, so a case-only difference is still accepted and
                        // just logged.
                        if (manifestResourceName != sourceNameFileName)
                        {
                            Log.Debug(() => $"Resource possible match due to case mismatch: {manifestResourceName} ~= {sourceNameFileName}");
                        }

                        name = manifestResourceName;
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(name))
            {
                Log.Debug(() => $"Source {sourceName} doesn't seem to be an embedded resource");
                result = null;
                return false;
            }
            
            Log.Debug(() => $"Full resource name: {name}");
            var resource = assembly.GetManifestResourceStream(name);
            // The name came from this assembly's own list, but a missing stream is still reported
            // as a failed load.
            if (resource == null)
            {
                var resourceNames = assembly.GetManifestResourceNames();
                Log.Debug(() => $"Source file {name} not found (available names: {resourceNames.DumpToString()}");
                result = null;
                return false;
            }

            using (resource)
            {
                // The buffer is sized from the stream length and filled by a single Read call.
                var contents = new byte[resource.Length];
                resource.Read(contents, 0, contents.Length);
                Log.Debug(() => $"Read {name} ({contents.Length} bytes)");
                result = contents;
                return true;
            }
        }
    }
}
