/*
 * Publishes the sound files embedded in this assembly as a named sound library and returns their
 * bytes on request. The constructor takes the manifest resource names and keeps those with a
 * supported extension. It publishes their short names as SourceName. TryToLoadSourceByName first
 * checks a case-insensitive cache. On a miss it holds a lock while TryToReadFileFromResources
 * finds the matching manifest resource, ignoring case, and reads it fully into memory. The caller
 * then caches the bytes; a failed lookup is logged and not cached, so it is retried next time.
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
    internal sealed class EmbeddedNotificationSounds : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
    {
        private static readonly IFluentLog Log = typeof(EmbeddedNotificationSounds).PrepareLogger();
            
        /// <summary>
        /// Read once per process; both the constructor's filter and every later lookup scan this
        /// same static array.
        /// </summary>
        private static readonly string[] ResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
        
        private readonly ReadOnlyObservableCollection<string> sourceNames;
        /// <summary>
        /// Case-insensitive keys, so "ping" and "Ping" share one entry; it holds only resources
        /// that were read successfully.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> resourceCache = new(StringComparer.OrdinalIgnoreCase);

        public EmbeddedNotificationSounds()
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Full resource names list:{ResourceNames.DumpToString()}");
            }
            // Only the prefix text is removed, so a resource from another namespace with a
            // supported extension still passes the filter and keeps its full dotted prefix in its
            // key.
            var namespaceName = GetType().Namespace;
            var extensionsToInclude = GetSupportedExtensions();
            // Example: "TordaLor.Resources.Notifications.Ping.wav" gives the key "Ping", and it
            // is kept only if ".wav" is in extensionsToInclude. Path.GetExtension returns the
            // extension with its dot, so the listed extensions must include the dot.
            var resultResources = ResourceNames
                .Select(x => new
                {
                    InternalResourceName = x,
                    Key = Path.GetFileNameWithoutExtension(x.Replace(namespaceName+".", string.Empty))
                })
                .Where(x=> extensionsToInclude.Any(y=>string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(x=>x.Key)
                .ToArray();
            // Built once from the filtered keys and never modified afterwards.
            sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(resultResources));

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Namespace has the following embedded resources: {namespaceName} [{resultResources.DumpToString()}]");
            }
        }

        public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

        public override bool TryToLoadSourceByName(string name, out byte[] resourceData)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Trying to read embedded audio file [{name}], known resources count: {resourceCache.Count}");
            }
            // Cache hits skip the lock.
            if (resourceCache.TryGetValue(name, out resourceData))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Loading resource from cache: {name}");
                }
                return true;
            }
            
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Trying to read resource from the underlying provider: {name}");
            }
            
            bool success = false;
            // Misses are handled one at a time. Two callers that miss the same name together both
            // read the resource in turn, and the second one overwrites the cache entry with an
            // equal copy.
            lock (resourceCache)
            {
                byte[] bytes;
                if (TryToReadFileFromResources(name, out bytes) && bytes != null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Saving resource to cache: {name}");
                    }
                    resourceCache[name] = bytes;
                    success = true;
                    resourceData = bytes;
                }
                else
                {
                    // Logged at warning level on every failed call, because failures are never
                    // cached.
                    Log.Warn($"Failed to read resource: {name}");
                    resourceData = null;
                }
            }
            
            return success;
        }

        private bool TryToReadFileFromResources(string name, out byte[] resourceData)
        {
            string namespaceName;
            string[] candidateNames;
            Assembly assembly;

            namespaceName = typeof(EmbeddedNotificationSounds).Namespace;
            assembly = Assembly.GetExecutingAssembly();
            // The base class expands the name into file names. If it yields "Ping.wav", the
            // candidate is "TordaLor.Resources.Notifications.Ping.wav".
            candidateNames = GetFileNamesWithExtensions(name).Select(x => $"{namespaceName}.{x}").ToArray();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Looking for resource in the list of known embedded resources:{candidateNames.DumpToString()} in executing assembly");
            }

            var resourceName = default(string);

            // The break below exits only the inner loop, so scanning goes on through all
            // resources. If several resources match, the last one in ResourceNames is used.
            foreach (var resource in ResourceNames)
            {
                foreach (var pattern in candidateNames)
                {
                    if (!string.Equals(resource, pattern, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // A match that differs only in letter case is still accepted; only the logging
                    // differs.
                    if (resource != pattern)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"Fetched case-insensitive name: {resource} (actual:{pattern})");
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
                    Log.Debug($"Resource {name} was not found in the namespace");
                }
                resourceData = null;
                return false;
            }
            
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Reading resource {resourceName} from executing assembly");
            }
            // Opened by the name as the manifest lists it, not by the candidate's spelling.
            var resourceStream = assembly.GetManifestResourceStream(resourceName);
            if (resourceStream == null)
            {
                // Fetched only for the diagnostic message.
                var knownResources = assembly.GetManifestResourceNames();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Failed to read resource {resourceName} from assembly, known resources:{knownResources.DumpToString()}");
                }
                resourceData = null;
                return false;
            }
            
            using (resourceStream)
            {
                // Sized to the stream's full length, so the whole resource is held in memory and
                // then kept in the cache.
                var bytes = new byte[resourceStream.Length];
                resourceStream.Read(bytes, 0, bytes.Length);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Read resource {resourceName}:{bytes.Length}");
                }
                resourceData = bytes;
                return true;
            }
        }
    }
}
