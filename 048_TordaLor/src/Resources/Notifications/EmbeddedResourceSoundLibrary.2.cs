/*
 * Exposes sounds embedded as manifest resources in the executing assembly as a named sound source.
 * The constructor scans the assembly's resource names once, keeps those whose extension is in
 * GetSupportedExtensions, and publishes them with the namespace prefix and extension removed.
 * TryToLoadSourceByName answers from a case-insensitive byte cache when it can. On a miss it calls
 * SearchForEmbeddedResource under a lock, which builds candidate resource names from
 * GetFileNamesWithExtensions, matches them against the stored names and reads the whole stream.
 * Successful reads are cached.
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
    internal sealed class EmbeddedResourceSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
    {
        private static readonly IFluentLog Log = typeof(EmbeddedResourceSoundLibrary).PrepareLogger();
        /// <summary>
        /// Read once per type and shared by the constructor's name list and by every search, so the
        /// assembly is not queried again per lookup.
        /// </summary>
        private static readonly string[] EmbeddedResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

        private readonly ReadOnlyObservableCollection<string> sourceNames;
        /// <summary>
        /// Keys compare case-insensitively, so "Ping" and "ping" share one cached entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> resourceCache = new(StringComparer.OrdinalIgnoreCase);

        public EmbeddedResourceSoundLibrary()
        {
            Log.Debug("Embedded resource names: " + EmbeddedResourceNames.DumpToString());
            
            // Resource names carry the namespace as a dotted prefix. For example,
            // "TordaLor.Resources.Notifications.ping.wav" becomes the source name "ping".
            var sourcePathPrefix = typeof(EmbeddedResourceSoundLibrary).Namespace;
            var supportedExtensions = GetSupportedExtensions();
            
            // The filter checks the extension of the full resource name, while the published name
            // has it stripped. A sound embedded in two supported formats therefore appears twice
            // under one name.
            var embeddedSoundNames = EmbeddedResourceNames
                .Select(resourceName => 
                    new
                    {
                        InternalResourceName = resourceName,
                        SourceName = Path.GetFileNameWithoutExtension(resourceName.Replace(sourcePathPrefix + ".", string.Empty))

                    })
                .Where(resource => supportedExtensions.Any(extension => string.Equals(extension, Path.GetExtension(resource.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                .Select(resource => resource.SourceName)
                .ToArray();
            
            // Built once from a snapshot array, so the published collection never raises change
            // notifications afterwards.
            sourceNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(embeddedSoundNames));

            Log.Debug($"Namespace: {sourcePathPrefix}, embedded sound names: {embeddedSoundNames.DumpToString()}");
        }

        public override ReadOnlyObservableCollection<string> SourceName => sourceNames;

        public override bool TryToLoadSourceByName(string sourceName, out byte[] resourceData)
        {
            Log.Debug($"Loading resource: '{sourceName}', cache: {resourceCache.Count}");
            // ConcurrentDictionary reads need no lock, so cached lookups skip the lock entirely.
            if (resourceCache.TryGetValue(sourceName, out resourceData))
            {
                Log.Debug($"Resource found in cache - {sourceName}");
                return true;
            }

            Log.Debug($"Resource: {sourceName} not found in cache, reading");
            
            // Only one caller at a time searches for and reads a resource. A failed lookup is not
            // cached, so later calls for the same name search again.
            lock (resourceCache)
            {
                if (!SearchForEmbeddedResource(sourceName, out var loadedData) || loadedData == null)
                {
                    Log.Warn($"Could not locate embedded resource: {sourceName}");
                    resourceData = null;
                    return false;
                }
                    
                Log.Debug($"Adding resource to cache: {sourceName}");
                // The indexer replaces any existing entry rather than throwing on a duplicate key.
                resourceCache[sourceName] = loadedData;
                resourceData = loadedData;
                
                return true;
            }
        }
        
        private bool SearchForEmbeddedResource(string sourceName, out byte[] resourceData)
        {
            var sourcePathPrefix = typeof(EmbeddedResourceSoundLibrary).Namespace;
            var assembly = Assembly.GetExecutingAssembly();
            // Each candidate file name gets the namespace prefix. For example, "ping.wav" becomes
            // "TordaLor.Resources.Notifications.ping.wav", matching how resource names are formed.
            var prefixesToSearch = GetFileNamesWithExtensions(sourceName)
                .Select(candidate => sourcePathPrefix + "." + candidate)
                .ToArray();
            
            Log.Debug($"Looking for embedded resource in these prefixes: '{prefixesToSearch.DumpToString()}'");

            string resourceName = null;
            // The break only leaves the inner loop and the outer loop keeps scanning. If several
            // resources match, the last one in the array wins.
            foreach (var embeddedResourceName in EmbeddedResourceNames)
            {
                foreach (var prefix in prefixesToSearch)
                {
                    if (!string.Equals(prefix, embeddedResourceName, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // Logs matches that differ from the candidate only by letter case.
                    if (embeddedResourceName != prefix)
                    {
                        Log.Debug($"{embeddedResourceName} = {prefix}");
                    }

                    resourceName = embeddedResourceName;
                    break;
                }
            }

            if (string.IsNullOrEmpty(resourceName))
            {
                Log.Debug($"Could not locate embedded resource '{sourceName}'");
                resourceData = null;
                return false;
            }

            Log.Debug($"Loading soundLibrary embedded resource: '{resourceName}'");

            // Passes the name as stored in the assembly, not the candidate, so the exact casing is
            // used for the stream lookup.
            var manifestResourceStream = assembly.GetManifestResourceStream(resourceName);
            if (manifestResourceStream == null)
            {
                var resourceNames = assembly.GetManifestResourceNames();
                
                Log.Debug($"Assembly does not contain source '{resourceName}', available sources: {resourceNames.DumpToString()}");
                resourceData = null;
                return false;
            }

            using (manifestResourceStream)
            {
                // The buffer is sized from the stream length and filled by a single Read call.
                var buffer = new byte[manifestResourceStream.Length];
                manifestResourceStream.Read(buffer, 0, buffer.Length);
                
                Log.Debug($"Establishing internal audio sound '{resourceName}' - {buffer.Length} bytes");
                resourceData = buffer;
                return true;
            }
        }
    }
}
