/*
 * Exposes the sound resources embedded in the executing assembly as a named sound library and
 * returns their bytes on request. At construction, every manifest resource name becomes an entry
 * pairing the full resource name with a short name derived from it. Entries whose extension is not
 * in the supported set are dropped, and the remaining short names become the read-only SourceName
 * list. TryToLoadSourceByName serves bytes from a case-insensitive cache. On a miss it calls
 * TryToLoadFromResources, which builds namespace-prefixed candidate names, finds the embedded
 * resource matching one of them ignoring case, and reads its stream. The small nested classes hold
 * the state that the LINQ delegates in the constructor and loader need.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using TordaLor.Audio.Services;

namespace TordaLor.Resources.Notifications
{
    internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource, ISoundLibrarySource
    {
        /// <summary>
        /// Built once in the constructor and never changed afterwards; callers get a read-only
        /// view, so they cannot add or remove names.
        /// </summary>
        private readonly ReadOnlyObservableCollection<string> sourceNames;
        /// <summary>
        /// Maps source names to loaded bytes. The OrdinalIgnoreCase comparer makes lookups for
        /// "Chime" and "chime" hit the same entry. Only successful loads are stored, so a sound
        /// that cannot be found is searched for again on every call.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> resourceCache = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public EmbeddedSoundLibrary()
        {
            var filter = new ResourceFilter();
            if (Log.IsDebugEnabled)
            {
                Log.Debug(global::StringTable.GetString(36863) + TordaLor.Scaffolding.ObjectExtensions.DumpToString<string>(ResourceNames));
            }

            // Both filter fields are read only when the lazy query is enumerated at the ToArray
            // call below, so they must be assigned before that point.
            filter.RootNamespace = typeof(EmbeddedSoundLibrary).Namespace;
            filter.extensions = GetSupportedExtensions();
            IEnumerable<global::ResourceNameMap<string, string>> entries = ResourceNames
                .Select(new Func<string, global::ResourceNameMap<string, string>>(filter.CreateEntry))
                .Where(new Func<global::ResourceNameMap<string, string>, bool>(filter.HasMatchingExtension));
            // The selector delegate is created once and kept in a static field, so later instances
            // reuse it instead of allocating a new one.
            Func<global::ResourceNameMap<string, string>, string> nameSelector = EntryNameSelector.CachedNameSelector;
            if (nameSelector == null)
            {
                nameSelector = new Func<global::ResourceNameMap<string, string>, string>(EntryNameSelector.Instance.GetSourceName);
                EntryNameSelector.CachedNameSelector = nameSelector;
            }

            // ToArray runs the whole pipeline once. Names keep the order of the assembly's
            // resource list, and two resources that share a short name but differ in extension
            // both appear.
            string[] names = entries.Select(nameSelector).ToArray();
            sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(names));
            if (Log.IsDebugEnabled)
            {
                Log.Debug(global::StringTable.GetString(32815) + filter.RootNamespace + global::StringTable.GetString(32840) + TordaLor.Scaffolding.ObjectExtensions.DumpToString<string>(names));
            }
        }

        public override ReadOnlyObservableCollection<string> SourceName
        {
            get
            {
                return sourceNames;
            }
        }

        public override bool TryToLoadSourceByName(string sourceName, out byte[] resourceData)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(global::StringTable.GetString(32921) + sourceName + global::StringTable.GetString(32931) + resourceCache.Count + global::StringTable.GetString(32953));
            }

            // Fast path that skips the lock, since ConcurrentDictionary reads are thread-safe. A
            // null sourceName throws ArgumentNullException here.
            if (resourceCache.TryGetValue(sourceName, out resourceData))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(global::StringTable.GetString(32959) + sourceName);
                }

                return true;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug(global::StringTable.GetString(32991) + sourceName + global::StringTable.GetString(33035));
            }

            // Loads are serialized under the cache's monitor. A result counts as found only when
            // the loader returns true and also supplies non-null bytes.
            lock (resourceCache)
            {
                if (!(TryToLoadFromResources(sourceName, out var loadedData) && loadedData != null))
                {
                    Log.Warn(global::StringTable.GetString(33039) + sourceName);
                    resourceData = null;
                    return false;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug(global::StringTable.GetString(33044) + sourceName);
                }

                // The indexer overwrites any entry another thread stored meanwhile, so the key
                // ends up holding the most recently loaded bytes.
                resourceCache[sourceName] = loadedData;
                resourceData = loadedData;
                return true;
            }
        }

        private bool TryToLoadFromResources(string sourceName, out byte[] resourceData)
        {
            var prefixer = new ResourceNamePrefixer();
            Assembly assembly = Assembly.GetExecutingAssembly();
            prefixer.ResourceNamespace = typeof(EmbeddedSoundLibrary).Namespace;
            // Each candidate name from the base class is prefixed with the namespace and a
            // separator string, so it can be compared with full manifest resource names.
            string[] candidates = GetResourceNameCandidates(sourceName).Select(new Func<string, string>(prefixer.PrefixResourceName)).ToArray();
            if (Log.IsDebugEnabled)
            {
                Log.Debug(global::StringTable.GetString(33441) + TordaLor.Scaffolding.ObjectExtensions.DumpToString<string>(candidates) + global::StringTable.GetString(33508));
            }

            string resourceName = null;
            // Compares every embedded name with every candidate, ignoring case. The break leaves
            // only the inner loop, so scanning continues and a later matching resource name
            // replaces an earlier one.
            foreach (string name in ResourceNames)
            {
                foreach (string candidate in candidates)
                {
                    if (!string.Equals(candidate, name, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    if (name != candidate && Log.IsDebugEnabled)
                    {
                        Log.Debug(global::StringTable.GetString(33547) + name + global::StringTable.GetString(33571) + candidate + global::StringTable.GetString(33608));
                    }

                    // The real resource name is kept instead of the candidate because
                    // GetManifestResourceStream matches names case-sensitively.
                    resourceName = name;
                    break;
                }
            }

            if (string.IsNullOrEmpty(resourceName))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(global::StringTable.GetString(33624) + sourceName + global::StringTable.GetString(33710));
                }

                resourceData = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug(global::StringTable.GetString(33708) + resourceName + global::StringTable.GetString(33508));
            }

            // A null stream is treated as not found, and the debug log then lists every resource
            // name so the two can be compared.
            Stream stream = assembly.GetManifestResourceStream(resourceName);
            if (stream == null)
            {
                string[] existingNames = assembly.GetManifestResourceNames();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(global::StringTable.GetString(33715) + resourceName + global::StringTable.GetString(34276) + TordaLor.Scaffolding.ObjectExtensions.DumpToString<string>(existingNames));
                }

                resourceData = null;
                return false;
            }

            using (stream)
            {
                // The buffer is sized from the stream's Length, which requires a stream that
                // reports its length.
                var data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(global::StringTable.GetString(34319) + resourceName + global::StringTable.GetString(34333) + data.Length + global::StringTable.GetString(34326));
                }

                resourceData = data;
                return true;
            }
        }

        private static readonly TordaLor.Logging.IFluentLog Log = TordaLor.Scaffolding.TypeExtensions.PrepareLogger(typeof(EmbeddedSoundLibrary), (string)null);
        /// <summary>
        /// Read once when the type is initialized; the constructor and the loader both search this
        /// same snapshot.
        /// </summary>
        private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

        [Serializable]
        private sealed class EntryNameSelector
        {
            /// <summary>
            /// Assigned lazily by the constructor without synchronization, so concurrent
            /// construction may store equivalent delegates more than once.
            /// </summary>
            public static Func<global::ResourceNameMap<string, string>, string> CachedNameSelector;
            public static readonly EntryNameSelector Instance = new EntryNameSelector();

            internal string GetSourceName(global::ResourceNameMap<string, string> entry)
            {
                return entry.SourceName;
            }
        }

        private sealed class ResourceFilter
        {
            public string RootNamespace;
            public ISet<string> extensions;

            internal global::ResourceNameMap<string, string> CreateEntry(string resourceName)
            {
                // Removes every occurrence of the namespace plus separator, then drops any
                // directory part and the last extension. For example, a remaining "chime.wav"
                // gives the short name "chime".
                return new global::ResourceNameMap<string, string>(resourceName, Path.GetFileNameWithoutExtension(resourceName.Replace(RootNamespace + global::StringTable.GetString(32884), string.Empty)));
            }

            internal bool HasMatchingExtension(global::ResourceNameMap<string, string> entry)
            {
                var matcher = new ExtensionMatcher();
                matcher.entry = entry;
                // True when any supported extension equals the entry's extension, ignoring case.
                return extensions.Any(new Func<string, bool>(matcher.MatchesExtension));
            }
        }

        private sealed class ExtensionMatcher
        {
            public global::ResourceNameMap<string, string> entry;

            internal bool MatchesExtension(string extension)
            {
                // Path.GetExtension returns only the last extension, including its leading dot.
                // For "a.b.wav" it yields ".wav", so the supported set must hold extensions in
                // that form to match.
                return string.Equals(extension, Path.GetExtension(entry.InternalResourceName), StringComparison.OrdinalIgnoreCase);
            }
        }

        private sealed class ResourceNamePrefixer
        {
            public string ResourceNamespace;

            internal string PrefixResourceName(string name)
            {
                return ResourceNamespace + global::StringTable.GetString(32941) + name;
            }
        }
    }
}
