/*
 * Serves notification sounds that are embedded as resources in the executing assembly. The
 * constructor builds the list of offered names from the assembly's manifest resource names. It
 * keeps those with a supported extension and strips the namespace prefix and the extension.
 * TryToLoadSourceByName first checks a case-insensitive byte cache, and on a miss calls
 * TryLoadResource under a lock. TryLoadResource turns the name into full resource names, finds a
 * match ignoring case and reads the whole stream. Only successful loads are cached, so a failed
 * name is searched again on every request.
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
    internal sealed class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
    {
        /// <summary>
        /// One logger shared by all instances of the class.
        /// </summary>
        private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();

        /// <summary>
        /// Read once when the type initialises; both the name listing and the lookup in
        /// TryLoadResource work from this snapshot.
        /// </summary>
        private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

        /// <summary>
        /// Keys ignore case, so "Ping" and "ping" share one cached buffer.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> loadedSounds = new ConcurrentDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Built once in the constructor and never replaced, so SourceName always returns the same
        /// collection.
        /// </summary>
        private readonly ReadOnlyObservableCollection<string> sourceName;

        public EmbeddedSoundLibrary()
        {
            // The guard avoids building the resource dump string unless debug logging is on.
            if (Log.IsDebugEnabled)
            {
                Log.Debug($@"Initializing embedded audio resources library, resource list:{ResourceNames.DumpToString()}");
            }

            var expectedExtensions = GetSupportedExtensions();
            // Each resource name loses this namespace plus its dot, then its extension:
            // "TordaLor.Resources.Notifications.ping.wav" becomes "ping". Only resources whose
            // extension matches a supported one, ignoring case, are listed.
            var sourceNameList = ResourceNames
                .Select(x => new ResourceMapping<string, string>(x, Path.GetFileNameWithoutExtension(x.Replace($@"{GetType().Namespace}.", string.Empty))))
                .Where(x => expectedExtensions.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(x => x.SourceName)
                .ToArray();
            sourceName = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(sourceNameList));

            if (Log.IsDebugEnabled)
            {
                Log.Debug($@"{GetType().Namespace} contains sound resources: {sourceNameList.DumpToString()}");
            }
        }

        public override ReadOnlyObservableCollection<string> SourceName => sourceName;

        /// <summary>
        /// Returns true with bytes from the cache or a fresh load; on any failure returns false
        /// with resource set to null.
        /// </summary>
        public override bool TryToLoadSourceByName(string name, out byte[] resource)
        {
            var result = false;
            if (Log.IsDebugEnabled)
            {
                Log.Debug($@"Trying to load sound by name {name}, loaded sounds count: {loadedSounds.Count}");
            }

            // This lookup runs outside the lock, so a cached sound is returned without waiting on
            // a load in progress.
            if (loadedSounds.TryGetValue(name, out resource))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($@"Sound {name} was already loaded, returning it");
                }

                return true;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug($@"Loading sound resource from assembly by name: {name}");
            }

            // Locking the cache object itself serialises loads, but the cache is not checked again
            // inside the lock.
            lock (loadedSounds)
            {
                byte[] buffer;
                // A null buffer also counts as a failure, so null is never stored in the cache.
                if (!TryLoadResource(name, out buffer) || buffer == null)
                {
                    Log.Warn($@"Failed to load sound resource - {name}");
                    resource = null;
                    return result;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($@"Caching sound - {name}");
                }

                // The indexer overwrites any entry already present for the same key rather than
                // throwing.
                loadedSounds[name] = buffer;

                resource = buffer;
                result = true;
            }

            return result;
        }

        private bool TryLoadResource(string name, out byte[] resource)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var rootNamespace = typeof(EmbeddedSoundLibrary).Namespace;
            // Adds the same namespace prefix the constructor strips, so a candidate such as
            // "ping.wav" becomes "TordaLor.Resources.Notifications.ping.wav".
            var candidates = GetCandidateFileNames(name).Select(x => $@"{rootNamespace}.{x}").ToArray();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($@"Searching resource among {candidates.DumpToString()}...");
            }

            string resourceName = null;
            // The break below leaves only the inner loop, so scanning goes on and a later matching
            // resource replaces an earlier match.
            foreach (var embeddedResource in ResourceNames)
            {
                foreach (var candidate in candidates)
                {
                    if (!string.Equals(candidate, embeddedResource, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    if (embeddedResource != candidate)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($@"Neither : {embeddedResource} nor {candidate} matches ignore case version...");
                        }
                    }

                    // Keeps the assembly's own spelling because the stream lookup by name is
                    // case-sensitive.
                    resourceName = embeddedResource;
                    break;
                }
            }

            if (string.IsNullOrEmpty(resourceName))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($@"Failed to match {name} among embedded resources list");
                }

                resource = null;
                return false;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug($@"Found resource that matches {resourceName}...");
            }

            // GetManifestResourceStream returns null rather than throwing when no resource has
            // this name.
            var stream = assembly.GetManifestResourceStream(resourceName);
            if (stream == null)
            {
                var allResources = assembly.GetManifestResourceNames();

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($@"Failed to get resource stream by name: {resourceName}, all resources: {allResources.DumpToString()}");
                }

                resource = null;
                return false;
            }

            using (var resourceStream = stream)
            {
                // The buffer is sized from the stream's Length and filled with a single Read call.
                var bytes = new byte[resourceStream.Length];
                resourceStream.Read(bytes, 0, bytes.Length);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($@"Extracted {resourceName} resource, bytes read: {bytes.Length}");
                }

                resource = bytes;
            }

            return true;
        }
    }
}
