/*
 * Publishes the sound files embedded as manifest resources in the executing assembly as a list of
 * source names, and returns their bytes on request. The constructor builds the name list once from
 * the assembly's resource names. TryToLoadSourceByName serves repeat requests from a
 * case-insensitive cache. On a miss it calls TryToLoadEmbeddedResource under a lock, which
 * rebuilds full resource names from the base class's extension list, finds a case-insensitive
 * match and reads that resource's stream into a byte array. Both paths match against the same
 * static snapshot of resource names.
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
    internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource, ISoundLibrarySource
    {
        private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();
        /// <summary>
        /// Read once, when the type is first used, and shared by the constructor and the loader, so
        /// both see the same fixed set of names for the life of the process.
        /// </summary>
        private static readonly string[] AvailableResources = Assembly.GetExecutingAssembly().GetManifestResourceNames();

        private readonly ReadOnlyObservableCollection<string> sourceNames;
        /// <summary>
        /// Keys ignore case, so requests differing only in letter case share one entry. Only
        /// successful loads are stored, so a name that fails is looked up again on every call.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> resourceCache = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public EmbeddedSoundLibrary()
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(ResourceStrings.Lookup(21546) + AvailableResources.DumpToString());
            }

            var resourceNamespace = typeof(EmbeddedSoundLibrary).Namespace;
            var extensions = GetSupportedExtensions();
            // Each name has the namespace prefix removed and then its extension; Path.GetExtension
            // keeps the leading dot, so entries from GetSupportedExtensions must include it to match.
            var names = AvailableResources
                .Select(x => new ResourceMapping<string, string>(x, Path.GetFileNameWithoutExtension(x.Replace(resourceNamespace + ResourceStrings.Lookup(22356), string.Empty))))
                .Where(x => extensions.Any(extension => string.Equals(extension, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(x => x.SourceName)
                .ToArray();
            // The observable collection is filled once here and never changed afterwards by this
            // class.
            sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(names));

            if (Log.IsDebugEnabled)
            {
                Log.Debug(ResourceStrings.Lookup(21580) + resourceNamespace + ResourceStrings.Lookup(22400) + names.DumpToString());
            }
        }

        public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

        public override bool TryToLoadSourceByName(string sourceName, out byte[] resource)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(ResourceStrings.Lookup(18951) + sourceName + ResourceStrings.Lookup(18987) + resourceCache.Count + ResourceStrings.Lookup(18981));
            }

            // Fast path that takes no lock: a cached entry is returned with no further logging of
            // the load.
            if (resourceCache.TryGetValue(sourceName, out resource))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(ResourceStrings.Lookup(18368) + sourceName);
                }
                return true;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug(ResourceStrings.Lookup(18421) + sourceName + ResourceStrings.Lookup(18206));
            }

            // Loads run one at a time on the cache object. A thread that waited here does not
            // check the cache again, so it reloads the bytes and its assignment replaces the
            // stored entry.
            lock (resourceCache)
            {
                // A null array is treated like a failed load, so the cache never holds null.
                if (!(TryToLoadEmbeddedResource(sourceName, out var loaded) && loaded != null))
                {
                    Log.Warn(ResourceStrings.Lookup(18217) + sourceName);
                    resource = null;
                    return false;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug(ResourceStrings.Lookup(18132) + sourceName);
                }
                // The indexer adds or overwrites, so a repeat load of the same name cannot throw.
                resourceCache[sourceName] = loaded;
                resource = loaded;
                return true;
            }
        }

        private bool TryToLoadEmbeddedResource(string sourceName, out byte[] resource)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var baseNamespace = typeof(EmbeddedSoundLibrary).Namespace;
            // Every name from GetFileNamesWithExtensions gets the namespace prefix, so the candidates are full
            // manifest resource names.
            var candidates = GetFileNamesWithExtensions(sourceName)
                .Select(x => baseNamespace + ResourceStrings.Lookup(22358) + x)
                .ToArray();

            if (Log.IsDebugEnabled)
            {
                Log.Debug(ResourceStrings.Lookup(16853) + candidates.DumpToString() + ResourceStrings.Lookup(16875));
            }

            string resourceName = null;
            // The break leaves only the inner loop, so the scan goes on through every resource and
            // the last match in manifest order wins.
            foreach (var availableResource in AvailableResources)
            {
                foreach (var candidate in candidates)
                {
                    if (!string.Equals(candidate, availableResource, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // Reached only when the names match apart from letter case. The manifest's own
                    // spelling is kept, because GetManifestResourceStream is then called with that
                    // exact name.
                    if (availableResource != candidate && Log.IsDebugEnabled)
                    {
                        Log.Debug(ResourceStrings.Lookup(16864) + availableResource + ResourceStrings.Lookup(16650) + candidate + ResourceStrings.Lookup(16697));
                    }
                    resourceName = availableResource;
                    break;
                }
            }

            // No candidate matched, so the method returns false without opening any stream.
            if (string.IsNullOrEmpty(resourceName))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(ResourceStrings.Lookup(16693) + sourceName + ResourceStrings.Lookup(16705));
                }
                resource = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug(ResourceStrings.Lookup(16752) + resourceName + ResourceStrings.Lookup(16875));
            }

            var stream = assembly.GetManifestResourceStream(resourceName);
            // The method gives up and returns false here, logging the assembly's current resource
            // names when debug logging is on.
            if (stream == null)
            {
                var resourceNames = assembly.GetManifestResourceNames();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(ResourceStrings.Lookup(16739) + resourceName + ResourceStrings.Lookup(16570) + resourceNames.DumpToString());
                }
                resource = null;
                return false;
            }

            using (stream)
            {
                // The buffer is sized from stream.Length, and one Read call is made to fill it.
                var buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(ResourceStrings.Lookup(16594) + resourceName + ResourceStrings.Lookup(16582) + buffer.Length + ResourceStrings.Lookup(16409));
                }
                resource = buffer;
                return true;
            }
        }
    }
}
