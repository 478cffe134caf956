/*
 * Serves sound data stored as manifest resources in the executing assembly. The static constructor
 * captures the logger and the assembly's resource names once. The instance constructor filters
 * those names by the base class's supported extensions and turns them into the fixed list exposed
 * by SourceName. TryToLoadSourceByName first checks a case-insensitive byte cache; on a miss it
 * calls TryToLoadResource under a lock, which matches candidate names against the captured
 * resource names and reads the whole resource into an array. Only successful loads are cached.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System.Linq;
using System.Reflection;
using System;
using System.Collections.Generic;
using System.IO;

#nullable enable
namespace TordaLor.Resources.Notifications
{
    internal sealed class EmbeddedSoundLibrarySource : TordaLor.Audio.Services.SoundLibrarySourceBase, TordaLor.Audio.Services.IEmbeddedSoundLibrarySource, TordaLor.Audio.Services.ISoundLibrarySource
    {
        private static readonly TordaLor.Logging.IFluentLog Log;
        
        /// <summary>
        /// Snapshot taken once by the static constructor; both the source-name list and every
        /// lookup scan this array rather than asking the assembly again.
        /// </summary>
        private static readonly string[] ResourceNames;
        
        private readonly System.Collections.ObjectModel.ReadOnlyObservableCollection<string> sourceNames;
        
        /// <summary>
        /// Keys compare ordinally ignoring case, so "Ding" and "ding" share one entry; failed loads
        /// are never stored, so a missing name is searched again on each request.
        /// </summary>
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, byte[]> cache;
        
        public EmbeddedSoundLibrarySource()
        {
            this.cache = new System.Collections.Concurrent.ConcurrentDictionary<string, byte[]>(System.StringComparer.OrdinalIgnoreCase);
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(global::astubioher.ayxsugrwcm(18091) + ResourceNames.DumpToString());
                }
                var resourceNamespace = this.GetType().Namespace;
                System.Collections.Generic.ISet<string> supportedExtensions;
                supportedExtensions = GetSupportedExtensions();
                // Each resource name is paired with a short name by deleting the namespace joined
                // with the looked-up string and then dropping the extension. The extension test
                // runs on the full resource name, and only the short names are kept. For example,
                // a ".wav" resource in this namespace named ding yields "ding" if ".wav" is among
                // the supported extensions.
                var sources = ResourceNames
                    .Select(resourceName => new global::ResourceNameMapping<string, string>(resourceName, System.IO.Path.GetFileNameWithoutExtension(resourceName.Replace(resourceNamespace + global::astubioher.ayxsugrwcm(17879), string.Empty))))
                    .Where(source => supportedExtensions.Any(extension => string.Equals(extension, System.IO.Path.GetExtension(source.InternalResourceName), System.StringComparison.OrdinalIgnoreCase)))
                    .Select(source => source.SourceName)
                    .ToArray();
                // The wrapped ObservableCollection is created here and held by nothing else, so
                // the list never changes after construction.
                this.sourceNames = new ReadOnlyObservableCollection<string>(new System.Collections.ObjectModel.ObservableCollection<string>(sources));
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(global::astubioher.ayxsugrwcm(18145) + resourceNamespace + global::astubioher.ayxsugrwcm(17612) + sources.DumpToString());
                }
            }

        }
        
        public override System.Collections.ObjectModel.ReadOnlyObservableCollection<string> SourceName
        {
            get
            {
                return this.sourceNames;
            }
        }
        
        public override bool TryToLoadSourceByName(string name, out byte[]? resourceBytes)
        {
            bool result;
            if (Log.IsDebugEnabled)
            {
                Log.Debug(global::astubioher.ayxsugrwcm(17532) + name + global::astubioher.ayxsugrwcm(17503) + this.cache.Count + global::astubioher.ayxsugrwcm(17489));
            }
            // Lock-free fast path: a cached name returns without touching the assembly.
            if (this.cache.TryGetValue(name, out resourceBytes))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(global::astubioher.ayxsugrwcm(17330) + name);
                }
                return true;
            }
            if (Log.IsDebugEnabled)
            {
                Log.Debug(global::astubioher.ayxsugrwcm(16774) + name + global::astubioher.ayxsugrwcm(16873));
            }
            // The lock lets only one resource read run at a time. A caller that missed the cache
            // before another caller stored the same name still loads it again and overwrites the
            // entry.
            lock(cache)
            {
                // A successful load that yields null bytes is treated the same as a failed load.
                if (!this.TryToLoadResource(name, out var loadedBytes) || loadedBytes == null)
                {
                    Log.Warn(global::astubioher.ayxsugrwcm(16871) + name);
                    {
                        resourceBytes = null;
                        return false;
                    }
                }
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(global::astubioher.ayxsugrwcm(16726) + name);
                }
                // The entry is stored under the caller's spelling of the name. Because the keys
                // ignore case, later requests in any casing hit it.
                this.cache[name] = loadedBytes;
                resourceBytes = loadedBytes;
                {
                    result = true;
                }
            }
            return result;
        }
        
        private bool TryToLoadResource(string name, out byte[]? resourceBytes)
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            var resourceNamespace = this.GetType().Namespace;
            string[] candidates;
            // Candidate file names come from the base class for this name. Each is prefixed the
            // same way resource names were stripped in the constructor, so candidates compare
            // directly with full resource names.
            candidates = GetFileNamesWithExtensions(name).Select(candidate => resourceNamespace + global::astubioher.ayxsugrwcm(17693) + candidate).ToArray();
            if (Log.IsDebugEnabled)
            {
                Log.Debug(global::astubioher.ayxsugrwcm(24397) + candidates.DumpToString() + global::astubioher.ayxsugrwcm(24219));
            }
            string? resourceName;
            resourceName = null;
            // The comparison ignores case, and the resource's own spelling is the one kept. The
            // break leaves only the inner loop, so scanning continues, and a later matching
            // resource replaces an earlier one.
            foreach (var resource in ResourceNames)
            {
                foreach (var candidate in candidates)
                {
                    if (!string.Equals(candidate, resource, System.StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    // A match that differs only in case is still accepted; it is merely logged.
                    if (resource != candidate)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug(global::astubioher.ayxsugrwcm(24300) + resource + global::astubioher.ayxsugrwcm(24310) + candidate + global::astubioher.ayxsugrwcm(24263));
                        }
                    }
                    resourceName = resource;
                    break;
                }
            }
            if (string.IsNullOrEmpty(resourceName))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(global::astubioher.ayxsugrwcm(24259) + name + global::astubioher.ayxsugrwcm(24113));
                }
                resourceBytes = null;
                return false;
            }
            if (Log.IsDebugEnabled)
            {
                Log.Debug(global::astubioher.ayxsugrwcm(24073) + resourceName + global::astubioher.ayxsugrwcm(24219));
            }
            System.IO.Stream? stream;
            stream = assembly.GetManifestResourceStream(resourceName);
            // When the assembly returns no stream for the chosen name, every resource name is
            // dumped to the debug log and the load fails.
            if (stream == null)
            {
                string[] allResourceNames;
                allResourceNames = assembly.GetManifestResourceNames();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(global::astubioher.ayxsugrwcm(24140) + resourceName + global::astubioher.ayxsugrwcm(23991) + allResourceNames.DumpToString());
                }
                resourceBytes = null;
                return false;
            }
            var resourceStream = stream;
            try
            {
                byte[]? bytes;
                // The buffer is sized to the stream's full length so the resource is read in one
                // call.
                bytes = new byte[resourceStream.Length];
                resourceStream.Read(bytes, 0, bytes.Length);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(global::astubioher.ayxsugrwcm(22278) + resourceName + global::astubioher.ayxsugrwcm(20611) + bytes.Length + global::astubioher.ayxsugrwcm(20518));
                }
                resourceBytes = bytes;
                return true;
            }
            finally
            {
                // Runs on success and on exception, so the resource stream is disposed on both
                // paths.
                if (resourceStream != null)
                {
                    resourceStream.Dispose();
                }
            }
        }
        static EmbeddedSoundLibrarySource()
        {
            // Runs before any instance exists, so the constructor can rely on Log and
            // ResourceNames being set.
            Log = TordaLor.Scaffolding.TypeExtensions.PrepareLogger(typeof(EmbeddedSoundLibrarySource));
            ResourceNames = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();
        }
    }
}
