/*
 * Exposes audio files embedded in this assembly as a named sound library and loads their bytes on
 * request. The constructor filters the assembly's manifest resource names by supported extension
 * and publishes short names through SourceName. TryToLoadSourceByName first checks a
 * case-insensitive cache. On a miss, LoadEmbeddedResource turns the name into namespace-qualified
 * candidates, finds the matching manifest resource and reads its stream. Bytes that load are
 * stored in the cache for later calls.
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
    internal sealed partial class EmbeddedSoundLibrary : SoundLibrarySourceBase, IEmbeddedSoundLibrarySource
    {
        private static readonly IFluentLog Log = typeof(EmbeddedSoundLibrary).PrepareLogger();
        /// <summary>
        /// Read once per process and shared by every instance; both the constructor listing and the
        /// lookup scan this array.
        /// </summary>
        private static readonly string[] Resources = Assembly.GetExecutingAssembly().GetManifestResourceNames();
        private readonly ReadOnlyObservableCollection<string> sourceName;
        /// <summary>
        /// Keys compare ignoring case, so "Ping" and "ping" reach the same entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte[]> cache = new(StringComparer.OrdinalIgnoreCase);

        public EmbeddedSoundLibrary()
        {
            Log.Debug($@"Available embedded resources:
{Resources.DumpToString()}");

            var publicResourceSuffix = new
            {
                Namespace = typeof(EmbeddedSoundLibrary).Namespace,
                SupportedSuffixes = GetSupportedExtensions(),
            };
            
            // The namespace prefix and the extension are dropped from each name. For example,
            // "TordaLor.Resources.Notifications.Binaries.ping.wav" lists as "Binaries.ping". Only
            // extensions from GetSupportedExtensions are kept, compared ignoring case.
            var names = Resources
                                .Select(x => new
                                {
                                    InternalResourceName = x, 
                                    SourceName = Path.GetFileNameWithoutExtension(x.Replace(publicResourceSuffix.Namespace + ".", string.Empty)),
                                })
                                .Where(x => publicResourceSuffix.SupportedSuffixes.Any(y => string.Equals(y, Path.GetExtension(x.InternalResourceName), StringComparison.OrdinalIgnoreCase)))
                                .Select(x => x.SourceName)
                                .ToArray();

            // The list is fixed at construction from the filtered names.
            sourceName = new ReadOnlyObservableCollection<string>(
                new ObservableCollection<string>(names));
            Log.Debug($@"Public resource namespace: {publicResourceSuffix.Namespace}
Public resources loaded: {names.DumpToString()}");
        }

        public override ReadOnlyObservableCollection<string> SourceName => sourceName;

        public override bool TryToLoadSourceByName(string name, out byte[] data)
        {
            Log.Debug($@"Attempting to load resource: '{name}', cache: {cache.Count}");
            // Fast path without the lock; a hit hands back the same array that is stored in the
            // cache.
            if (cache.TryGetValue(name, out data))
            {
                Log.Debug($@"Found in cache: '{name}'");
                return true;
            }

            Log.Debug($@"Loading '{name}' from resources");
            // The lock serialises loads, but two callers that miss the cache together both load in
            // turn, and the second overwrites the entry with equal bytes.
            lock (cache)
            {
                // A failed lookup is not cached, so each later call for the same missing name
                // searches the resources again.
                if (!LoadEmbeddedResource(name, out var loadedData) || loadedData is null)
                {
                    Log.Warn($@"Couldn't find embedded resource: '{name}'");
                    data = null;
                    return false;
                }
                
                Log.Debug($"Found embedded resource, '{name}'");
                cache[name] = loadedData;
                data = loadedData;
            }

            return true;
        }

        private bool LoadEmbeddedResource(string name, out byte[] data)
        {
            var assembly = Assembly.GetExecutingAssembly();
            
            // Each candidate is qualified with this type's namespace, both as listed in SourceName
            // and with ".Binaries." inserted.
            var assemblyLocalName = GetResourceNameCandidates(name)
                .SelectMany(x => new[] { GetType().Namespace + "." + x, GetType().Namespace + ".Binaries." + x })
                .ToArray();
            Log.Debug($@"Resource name candidates: {assemblyLocalName.DumpToString()}");

            string? resourceName = null;
            // Each resource is compared with each candidate ignoring case. The break ends only the
            // candidate loop, so the outer loop keeps going and the last matching entry in
            // Resources wins.
            foreach (var fullResourceName in Resources)
            {
                foreach (var localResourceName in assemblyLocalName)
                {
                    if (!string.Equals(localResourceName, fullResourceName, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // Logs only when the candidate and the stored resource name differ in case.
                    if (fullResourceName != localResourceName)
                    {
                        Log.Debug($@"Convert resource name: '{fullResourceName}' => '{localResourceName}'");
                    }
                    // Keeps the assembly's own spelling so that the stream is requested by the
                    // exact name it was stored under.
                    resourceName = fullResourceName;
                    break;
                }
            }

            if (string.IsNullOrEmpty(resourceName))
            {
                Log.Debug($@"Couldn't find assembly resource '{name}'");
                data = null;
                return false;
            }

            Log.Debug($@"Attempting to get embedded resource stream for '{resourceName}'");
            var stream = assembly.GetManifestResourceStream(resourceName);
            if (stream is null)
            {
                // Fetches the names again only to list them in the log message.
                var resources = assembly.GetManifestResourceNames();
                Log.Debug($@"Couldn't find embedded resource '{resourceName}' in resources: {resources.DumpToString()}");
                data = null;
                return false;
            }

            using (stream)
            {
                // The whole resource goes into one array sized by stream.Length.
                var bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
                Log.Debug($"Read embedded resource '{resourceName}', bytes: {bytes.Length}");
                data = bytes;
                return true;
            }
        }
    }
}
